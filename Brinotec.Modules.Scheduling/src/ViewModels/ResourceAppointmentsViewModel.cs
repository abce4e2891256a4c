/*
 * Drives a paged, sortable and filterable appointment list for the clinics in the shared
 * State.Resources, plus the bulk actions on the rows the user selects. Navigation subscribes to
 * AppointmentsChangedEvent, hooks resource changes, builds the clinic filter and calls LoadData.
 * ExecuteLoadCommand creates the DataGridCollectionView on the first load and only refreshes its
 * current page after that. Every change to SelectedAppointments makes the print, check-in,
 * check-out, cancel, no-show and fix commands ask CanExecute again. Those actions open child use
 * cases or send messages through MessageService and then reload, either directly or through a
 * published AppointmentsChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using FluentDateTime;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Util;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Views;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    [Export]
    public class ResourceAppointmentsViewModel : ScheduleViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Created on the first load in ExecuteLoadCommand and refreshed in place after that; while
        /// its IsBusy is set, later loads are skipped.
        /// </summary>
        private DataGridCollectionView<Appointment> dataSource;
        /// <summary>
        /// The setter of SelectedAppointments attaches the command-requery handler to whichever
        /// collection is stored here.
        /// </summary>
        private ObservableCollection<Appointment> selectedAppointments;
        /// <summary>
        /// Holds one child filter per distinct resource name, rebuilt by GetResourcesFromState; it
        /// is always the first entry that filterExpressions yields.
        /// </summary>
        private FilterExpression<Appointment> clinicFilter;
        /// <summary>
        /// Set by GetResourcesFromState to the "Today" predicate and joined with the clinic
        /// predicate when DataSource is first built.
        /// </summary>
        private Expression<Func<Appointment, bool>> dateExpression = null;
        private int pageSize;
        private bool selectAllChecked;

        #endregion

        #region Confirmation Request

        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }
        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        #endregion

        public ResourceAppointmentsViewModel()
            : base()
        {
            // Loading goes through a strategy that uses this view model's DataLoadCommand, with
            // initialization and refresh both set to the "when viewed" options.
            LoadStrategy = new DataLoadStrategy()
            {
                DataLoadCommand = this.DataLoadCommand,
                InitializeOption = DataInitializeOptions.InitializeWhenViewed,
                RefreshOption = DataRefreshOptions.RefreshWhenViewed
            };

            // Receives the routed event of a Telerik menu click; only RadMenuItem sources are
            // acted on.
            SelectAppointmentsByStatus = new DelegateCommand<RadRoutedEventArgs>((eventArgs) => OnSelectAppointmentsByStatus(eventArgs));
            SelectAllCommand = new DelegateCommand(ExecuteSelectAllCommand);
            PrintAppointmentLetterCommand = new DelegateCommand(() => OnPrintAppointmentLetterCommand(), () => CanExecutePrintAppointmentLetter());
            PrintFutureAppointmentLetterCommand = new DelegateCommand(() => OnPrintFutureAppointmentLetterCommand(), () => CanExecutePrintFutureAppointmentLetter());
            PrintNoShowLetterCommand = new DelegateCommand(() => this.OnPrintNoShowLetterCommand(), () => this.CanExecutePrintNoShowLetter());
            PrintCancelClinicLetterCommand = new DelegateCommand(() => this.OnPrintCancelClinicLetterCommand(), () => this.CanExecutePrintCancelClinicLetter());
            PrintCancelPatientLetterCommand = new DelegateCommand(() => this.OnPrintCancelPatientLetterCommand(), () => this.CanExecuteCancelPatientLetter());
            CheckInAppointmentCommand = new DelegateCommand<object>((obj) => OnCheckInAppointment(obj), (obj) => CanExecuteCheckIn(obj));
            CheckOutAppointmentCommand = new DelegateCommand<object>((obj) => OnCheckOutAppointment(obj), (obj) => CanExecuteCheckOut(obj));
            CancelAppointmentCommand = new DelegateCommand<object>((obj) => OnCancelAppointment(obj), (obj) => CanExecuteCancel(obj));
            NoShowAppointmentCommand = new DelegateCommand<object>((obj) => OnNoShowAppointment(obj), (obj) => CanExecuteNoShow(obj));
            FixAppointmentCommand = new DelegateCommand<object>(ExecuteFixAppointmentCommand, CanExecuteFixAppointmentCommand);

            // Commands are created above before this assignment, because the setter at once calls
            // OnSelectedAppointmentsCollectionChanged, which notifies each command.
            SelectedAppointments = new ObservableCollection<Appointment>();
            ConfirmationRequest = new InteractionRequest<Confirmation>();
            ErrorNotificationRequest = new InteractionRequest<Confirmation>();
            // Rows per page, passed to the DataGridCollectionView only when it is first created.
            PageSize = 18;

    }

    /// <summary>
    /// Reloads the whole list on any AppointmentsChangedEvent, whatever appointments the event
    /// names; the subscription is made in OnNavigatedTo on the UI thread.
    /// </summary>
    public void OnAppointmentsChangedEvent(AppointmentsChangedEvent e)
           {
        LoadData();
    }

        #region Private Methods

        /// <summary>
        /// Sends one NoShowAppointment message per selected appointment in a single batch. Only the
        /// first response decides success or error. On success it publishes an
        /// AppointmentsChangedEvent that lists each selected appointment and patient, which makes
        /// OnAppointmentsChangedEvent reload the list.
        /// </summary>
        private void MarkAppointmentsAsNoShow()
    {
        IsBusy = true;
        List<IMessage> messages = new List<IMessage>();
        foreach (Appointment appointment in SelectedAppointments)
        {
            NoShowAppointment message = new NoShowAppointment
            {
                AppointmentDateTime = appointment.AppointmentDateTime,
                ClinicId = appointment.ClinicId,
                PatientId = appointment.Patient.ID
            };

            messages.Add(message);
        }

        // IsBusy is cleared both in the result callback and in the completion callback, so the
        // busy state ends either way.
        MessageService.Execute(messages.ToArray()).Subscribe(res =>
        {
            IsBusy = false;
            if (res[0].ResponseType == ResponseType.Ok)
            {
                                 AppointmentsChangedEvent e = new AppointmentsChangedEvent();

                                 foreach (var appt in SelectedAppointments)
                                 {
                                     e.Appointments.Add(new AppointmentChangeItem(appt.ID, appt.Patient.ID));
                                 }

                                 this.EventAggregator.Publish(e);
            }
            else
            {
                // The response code is used as a resource key into SchedulingErrorStrings to get
                // the message text.
                this.WorkspaceService.ShowError("Mark as No-Show error", Brinotec.Modules.Scheduling.Resources.SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
            }
        },
        () =>
        {
            IsBusy = false;
        });
    }

        public DataGridCollectionView<Appointment> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        public ObservableCollection<Appointment> SelectedAppointments
        {
            get { return selectedAppointments; }
            set
            {
                // Detaching from the old collection first stops a replaced collection from still
                // requerying the commands.
                if (selectedAppointments != null)
                    selectedAppointments.CollectionChanged -= OnSelectedAppointmentsCollectionChanged;
                selectedAppointments = value;
                if (selectedAppointments != null)
                    selectedAppointments.CollectionChanged += OnSelectedAppointmentsCollectionChanged;
                RaisePropertyChanged(() => SelectedAppointments);
                // Called with null arguments so the commands re-check CanExecute for the new
                // collection straight away.
                OnSelectedAppointmentsCollectionChanged(null, null);
            }
        }

        private void OnSelectedAppointmentsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The buttons and menu items ask CanExecute again whenever the selection changes.
            foreach (var command in new ICommand[] { PrintAppointmentLetterCommand, PrintFutureAppointmentLetterCommand, PrintNoShowLetterCommand, PrintCancelClinicLetterCommand, PrintCancelPatientLetterCommand, CheckInAppointmentCommand, CheckOutAppointmentCommand, CancelAppointmentCommand, NoShowAppointmentCommand, FixAppointmentCommand })
            {
                // SelectAllCommand and SelectAppointmentsByStatus are not in this list; they have
                // no CanExecute that depends on the selection.
                var delegateCommand = command as DelegateCommandBase;
                if (delegateCommand != null)
                    delegateCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Builds a new collection on every get, so the sort entries are new objects each time.
        /// </summary>
        public ObservableCollection<ISortExpression> SortExpressions
        {
            get
            {
                return new ObservableCollection<ISortExpression>(sortExpressions);
            }
        }

        /// <summary>
        /// Also rebuilt on every get; clinicFilter is the same instance each time, but the
        /// "Appointments" group is created anew.
        /// </summary>
        public ObservableCollection<FilterExpression<Appointment>> FilterExpressions
        {
            get
            {
                return new ObservableCollection<FilterExpression<Appointment>>(filterExpressions);
            }
        }

        IEnumerable<FilterExpression<Appointment>> filterExpressions
        {
            get
            {
                yield return clinicFilter;

                // Today covers 00:01 to 23:59 of the current day, Future starts at 00:01 tomorrow,
                // and Past ends at 23:59 yesterday. An appointment at exactly 00:00 today falls
                // into none of the three and only shows under "All". GetResourcesFromState reads
                // this group by position, as index 1 and its child 0, so the order of the yields
                // matters.
                yield return new FilterExpression<Appointment>("Appointments", null, FilterMode.Conjunction)
                    .Add(new FilterExpression<Appointment>("Today", x => x.AppointmentDateTime >= DateTime.Today.AddMinutes(1) && x.AppointmentDateTime <= DateTime.Today.AddDays(1).AddMinutes(-1)))
                    .Add(new FilterExpression<Appointment>("Future", x => x.AppointmentDateTime >= DateTime.Today.AddDays(1).AddMinutes(1)))
                    .Add(new FilterExpression<Appointment>("Past", x => x.AppointmentDateTime <= DateTime.Today.AddMinutes(-1)))
                    .Add(new FilterExpression<Appointment>("All"));

            }
        }

        /// <summary>
        /// Patient must stay first, because DefaultSortExpression takes the first entry.
        /// </summary>
        IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<Appointment, string>("Patient", x => x.Patient.ActualName);
                yield return new SortExpression<Appointment, DateTime>("Date Ascending", x => x.AppointmentDateTime);
                yield return new SortExpression<Appointment, DateTime>("Date Descending", x => x.AppointmentDateTime, System.ComponentModel.ListSortDirection.Descending);
                yield return new SortExpression<Appointment, DateTime?>("Check In Time", x => x.CheckedIn);
                yield return new SortExpression<Appointment, DateTime?>("Check Out Time", x => x.CheckedOut);
                yield return new SortExpression<Appointment, DateTime?>("No-Show/Cancel Time", x => x.NoShowCancelDateTime);
            }
        }

        /// <summary>
        /// Uses the "Patient" entry, because that is first in sortExpressions; the first DataSource
        /// is built with it.
        /// </summary>
        public ISortExpression DefaultSortExpression
        {
            get { return SortExpressions.First(); }
        }

                public Expression<Func<Appointment, bool>> DateExpression
                {
                    get { return dateExpression; }
                    set
                    {
                        dateExpression = value;
                        RaisePropertyChanged(() => DateExpression);
                    }
                }

        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                RaisePropertyChanged(() => PageSize);
            }
        }

        public ICommand SelectAppointmentsByStatus { get; private set; }

        /// <summary>
        /// Matches the clicked item's header text exactly, including upper case. Unknown headers
        /// change nothing. Each status case replaces the selection with the matching rows of
        /// DataSource.SourceCollection.
        /// </summary>
        private void OnSelectAppointmentsByStatus(RadRoutedEventArgs eventArgs)
        {
            if (eventArgs.Source is RadMenuItem)
            {
                RadMenuItem menuitem = eventArgs.Source as RadMenuItem;
                string temp = menuitem.Header.ToString();
                switch (temp)
                {
                    case ("ALL"):
                        SelectedAppointments.Clear();
                        // ALL and NONE also bring the select-all check box into line; the status
                        // cases leave it as it is.
                        SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>());
                        if (SelectAllChecked != true)
                        {
                            SelectAllChecked = true;
                        }
                        break;
                    case ("NONE"):
                        SelectedAppointments.Clear();
                        if (SelectAllChecked != false)
                        {
                            SelectAllChecked = false;
                        }
                        break;
                    case ("SCHEDULED"):
                        SelectedAppointments.Clear();
                        SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>().Where(x => x.BrinotecStatus == BrinotecStatus.Scheduled));
                        break;
                    case ("CHECKED IN"):
                        SelectedAppointments.Clear();
                        SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>().Where(x => x.BrinotecStatus == BrinotecStatus.CheckedIn));
                        break;
                    case ("CHECKED OUT"):
                        SelectedAppointments.Clear();
                        SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>().Where(x => x.BrinotecStatus == BrinotecStatus.CheckedOut));
                        break;
                    case ("NO-SHOW"):
                        SelectedAppointments.Clear();
                        SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>().Where(x => x.BrinotecStatus == BrinotecStatus.NoShow));
                        break;
                    case ("CANCELLED BY CLINIC"):
                        SelectedAppointments.Clear();
                        SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>().Where(x => x.BrinotecStatus == BrinotecStatus.CancelledByClinic));
                        break;
                    case ("CANCELLED BY PATIENT"):
                        SelectedAppointments.Clear();
                        SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>().Where(x => x.BrinotecStatus == BrinotecStatus.CancelledByPatient));
                        break;

                }
            }
        }

        #region Select All

        public ICommand SelectAllCommand { get; private set; }

        public bool SelectAllChecked
        {
            get { return selectAllChecked; }
            set
            {
                selectAllChecked = value;
                RaisePropertyChanged(() => SelectAllChecked);
            }
        }

        /// <summary>
        /// Reads SelectAllChecked after clearing, so it depends on that property already holding
        /// the new check state when the command runs: true refills the selection with every source
        /// item, false leaves it empty.
        /// </summary>
        private void ExecuteSelectAllCommand()
        {
            SelectedAppointments.Clear();
            if (SelectAllChecked)
                SelectedAppointments.AddRange(DataSource.SourceCollection.Cast<Appointment>());
        }

        #endregion

        #region Print Appt Letter

        public ICommand PrintAppointmentLetterCommand { get; private set; }

        public ICommand PrintFutureAppointmentLetterCommand { get; private set; }

        public ICommand PrintNoShowLetterCommand { get; set; }

        public ICommand PrintCancelClinicLetterCommand { get; set; }

        public ICommand PrintCancelPatientLetterCommand { get; set; }

        /// <summary>
        /// Enabled only when at least one appointment is selected and every selected one is
        /// Scheduled; one appointment in another status disables it. The cancel-patient,
        /// cancel-clinic and no-show letter checks below follow the same rule for their own status.
        /// </summary>
        private bool CanExecutePrintAppointmentLetter()
        {
            if (this.SelectedAppointments != null && this.SelectedAppointments.Count > 0)
            {
                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled);
            }

            return false;
        }

        private void OnPrintAppointmentLetterCommand()
        {
            ShowLetterReport("P");
        }

        /// <summary>
        /// Any status is allowed, but exactly one appointment must be selected, because the future
        /// list is built for a single patient.
        /// </summary>
        private bool CanExecutePrintFutureAppointmentLetter()
        {
            if (this.SelectedAppointments != null && this.SelectedAppointments.Count == 1)
            {
                return true;
            }

            return false;
        }

        private void OnPrintFutureAppointmentLetterCommand()
        {
            ShowLetterReport("F");
        }

        private bool CanExecuteCancelPatientLetter()
        {
            if (this.SelectedAppointments != null && this.SelectedAppointments.Count > 0)
            {
                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.CancelledByPatient);
            }

            return false;
        }

        private void OnPrintCancelPatientLetterCommand()
        {
            ShowLetterReport("A");
        }

        private bool CanExecutePrintCancelClinicLetter()
        {
            if (this.SelectedAppointments != null && this.SelectedAppointments.Count > 0)
            {
                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.CancelledByClinic);
            }

            return false;
        }

        private void OnPrintCancelClinicLetterCommand()
        {
            ShowLetterReport("C");
        }

        private bool CanExecutePrintNoShowLetter()
        {
            if (this.SelectedAppointments != null && this.SelectedAppointments.Count > 0)
            {
                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.NoShow);
            }

            return false;
        }

        private void OnPrintNoShowLetterCommand()
        {
            ShowLetterReport("N");
        }

        /// <summary>
        /// The letter codes "P", "N", "C" and "A" go to the letter report as rpLetterType together
        /// with the IDs of all selected appointments; "F" opens the future appointment list for one
        /// patient instead.
        /// </summary>
        private void ShowLetterReport(string letterType)
        {
            if (this.SelectedAppointments == null)
            {
                return;
            }

            string patientHrn = string.Empty;
            string patientId = string.Empty;
            string patientName = string.Empty;

            // After this loop, patientId and patientName belong to the last selected appointment.
            // When that patient has no record number for the current division, patientHrn keeps
            // what an earlier appointment set, or stays empty.
            foreach (var appt in this.SelectedAppointments)
            {
                // A record number counts only when its Facility.Id equals the current division ID
                // in string form.
                HealthRecordNumber hrn = appt.Patient.HealthRecordNumbers.Where(y => y.Facility.Id == this.AppContext.CurrentDivision.ID.ToString()).FirstOrDefault();

                if (hrn != null)
                {
                    patientHrn = hrn.RecordNumber;
                }

                patientId = appt.Patient.ID;
                patientName = appt.Patient.Name;
            }

            if (letterType == "F")
            {
                ReportItem reportItem = new ReportItem()
                {
                    Name = "Future Appointment List",
                    ReportName = "Brinotec.Modules.Scheduling.Reports.PatientAppointmentList, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    ReportParam = new[] {
                                new ReportParam("PatientId", patientId),
                                new ReportParam("rpReportName", "Future Appointment List"), 
                                new ReportParam("PatientName", patientName),
                                new ReportParam("PatientHrcn", patientHrn  ),
                                 
                                }

                };

                // The patient ID is passed as the use case argument;
                // CanExecutePrintFutureAppointmentLetter ensures exactly one appointment is
                // selected.
                PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer", reportItem, patientId);
            }
            else
            {
                ReportItem reportItem = new ReportItem()
                {

                    Name = "Print Letter(s)",
                    ReportName = "Brinotec.Modules.Scheduling.Reports.PrintApptLettersReport, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    ReportParam = new[] {
                                new ReportParam("rpLetterType", letterType),
                                new ReportParam("rpPatientHrn", patientHrn)
                                 
                                }

                };
                // The letter report gets an array of every selected appointment ID, so one report
                // covers the whole selection.
                PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer", reportItem, this.SelectedAppointments.Select(x => x.ID).ToArray());
            }
        }

        #endregion

        public ICommand CheckInAppointmentCommand { get; private set; }

        public ICommand CheckOutAppointmentCommand { get; private set; }

        public ICommand CancelAppointmentCommand { get; private set; }

        public ICommand NoShowAppointmentCommand { get; private set; }

        /// <summary>
        /// Enabled only when every selected appointment is Scheduled and the user may modify
        /// appointments at each of their clinics. More than one appointment may be selected,
        /// because the cancellation opens a bulk view.
        /// </summary>
        private bool CanExecuteCancel(object obj)
        {
            var apt = SelectedAppointments.FirstOrDefault();
            if (apt == null)
                return false;

            // Modify rights are required at the clinic of every selected appointment. No-show,
            // which also takes several appointments, does the same; check-in and check-out take one.
            if (SelectedAppointments.Any(a => !State.Resources.Any(x => x.Resource.HospitalLocation.ID == a.ClinicId && x.CanModifyAppointments)))
                return false;
            // Looks up the access entry for the first appointment's clinic; the check above
            // already covered this clinic along with all the others.
            var rAccess = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == apt.ClinicId);
            if (rAccess == null)
                return false;

            if (rAccess.CanModifyAppointments == false)
                return false;

            if (this.SelectedAppointments.Count > 0)
            {
                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled);
            }

            return false;
        }

        /// <summary>
        /// Enabled for exactly one Scheduled appointment whose time is not after the end of today,
        /// for example an earlier slot today but not a slot tomorrow. Because the count must be 1,
        /// checking the first appointment's clinic covers the whole selection.
        /// </summary>
        private bool CanExecuteCheckIn(object obj)
        {
            var apt = SelectedAppointments.FirstOrDefault();
            if (apt == null)
                return false;

            var rAccess = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == apt.ClinicId);
            if (rAccess == null)
                return false;

            if (rAccess.CanModifyAppointments == false)
                return false;

            if (this.SelectedAppointments.Count > 0)
            {
                if (!this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled))
                {
                    // IsAfter and EndOfDay come from FluentDateTime; past appointments pass this
                    // test.
                    if (!this.SelectedAppointments.Any(x => x.AppointmentDateTime.IsAfter(DateTime.Now.EndOfDay())))
                    {
                        return (this.SelectedAppointments.Count == 1);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Enabled for exactly one CheckedIn appointment at a clinic where the user may modify
        /// appointments.
        /// </summary>
        private bool CanExecuteCheckOut(object obj)
        {
            var apt = SelectedAppointments.FirstOrDefault();
            if (apt == null)
                return false;

            var rAccess = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == apt.ClinicId);
            if (rAccess == null)
                return false;

            if (rAccess.CanModifyAppointments == false)
                return false;

            if (this.SelectedAppointments.Count > 0)
            {
                return (!this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.CheckedIn) && this.SelectedAppointments.Count == 1);
            }

            return false;
        }

        /// <summary>
        /// Several Scheduled appointments may be marked together, but none may be after the end of
        /// today, and every one of their clinics must grant modify rights.
        /// </summary>
        private bool CanExecuteNoShow(object obj)
        {
            var apt = SelectedAppointments.FirstOrDefault();
            if (apt == null)
                return false;

            var rAccess = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == apt.ClinicId);
            if (rAccess == null)
                return false;

            if (rAccess.CanModifyAppointments == false)
                return false;

            if (this.SelectedAppointments.Count > 0)
            {
                if (!this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled))
                {
                    if (SelectedAppointments.Any(a => !State.Resources.Any(x => x.Resource.HospitalLocation.ID == a.ClinicId && x.CanModifyAppointments)))
                        return false;
                    return !this.SelectedAppointments.Any(x => x.AppointmentDateTime.IsAfter(DateTime.Now.EndOfDay()));
                }
            }

            return false;
        }

        /// <summary>
        /// The no-show messages are sent only after the user confirms; declining does nothing.
        /// </summary>
        private void OnNoShowAppointment(object obj)
        {
            var confirmation = new Confirmation()
            {
                Title = "Confirm mark as No-Show",
                Content = "Are you sure you want to mark the selected appointment(s) as a No-Show?"
            };

            ConfirmationRequest.Raise(confirmation, c =>
            {
                if (c.Confirmed)
                {
                    MarkAppointmentsAsNoShow();
                }
            });
        }

        /// <summary>
        /// On confirmation, BulkCancellationView receives a List copy of the selection, so later
        /// changes to the selection do not change what it cancels.
        /// </summary>
        private void OnCancelAppointment(object obj)
        {
            var confirmation = new Confirmation()
            {
                Title = "Confirm Cancellation",
                Content = "This action will cancel all the currently selected appointments." + Environment.NewLine + "Each appointment will be recorded with the same cancellation reason and remarks"
            };

            ConfirmationRequest.Raise(confirmation, c =>
            {
                if (c.Confirmed)
                {
                    PopupUseCaseService.OpenChildUseCase<BulkCancellationView>("BulkCancellationView", this.SelectedAppointments.ToList());
                }
            });
        }

        /// <summary>
        /// First() relies on CanExecuteCheckOut having required exactly one selected appointment.
        /// End is the start plus LengthOfAppt minutes; for example, a 09:00 start with a length of
        /// 30 gives an end of 09:30.
        /// </summary>
        private void OnCheckOutAppointment(object obj)
        {
            Appointment currentAppt = SelectedAppointments.First();

            var scheduledAppt = new ScheduleViewAppointment
            {
                AppointmentData = currentAppt,

                Start = currentAppt.AppointmentDateTime,
                End = currentAppt.AppointmentDateTime.AddMinutes(currentAppt.LengthOfAppt)
            };

            PopupUseCaseService.OpenChildUseCase<CheckOutAppointmentView>("CheckOutAppointmentView", scheduledAppt);
        }

        /// <summary>
        /// Builds the same start and end window as the check-out path and relies on
        /// CanExecuteCheckIn having required exactly one selection.
        /// </summary>
        private void OnCheckInAppointment(object obj)
        {
            Appointment currentAppt = SelectedAppointments.First();

            var scheduledAppt = new ScheduleViewAppointment
            {
                AppointmentData = currentAppt,

                Start = currentAppt.AppointmentDateTime,
                End = currentAppt.AppointmentDateTime.AddMinutes(currentAppt.LengthOfAppt)
            };

            PopupUseCaseService.OpenChildUseCase<CheckInAppointmentView>("CheckInAppointmentView", scheduledAppt);
        }

        #endregion

        #region Fix Appointment

        public ICommand FixAppointmentCommand { get; private set; }

        /// <summary>
        /// Needs the "CanCreateBlock" action from ActionCatalog and exactly one non-null selected
        /// appointment; status does not matter.
        /// </summary>
        private bool CanExecuteFixAppointmentCommand(object obj)
        {
            if (!ActionCatalog.CanExecute("CanCreateBlock"))
            {
                return false;
            }

            return SelectedAppointments.Count == 1 && SelectedAppointments.FirstOrDefault() != null;
        }

        /// <summary>
        /// Sends nothing when the appointment has no patient or no purpose of visit. ScheduledBy
        /// falls back to the current user when the appointment has none.
        /// </summary>
        private void ExecuteFixAppointmentCommand(object obj)
        {
            var appt = SelectedAppointments.FirstOrDefault();
            if (appt != null && appt.Patient != null && appt.PurposeOfVisit != null)
            {
                // While DataSource.IsBusy is set, ExecuteLoadCommand skips its refresh.
                DataSource.IsBusy = true;
                FixAppointment message = new FixAppointment()
                {
                    ScheduledBy = appt.ScheduledBy == null ? this.AppContext.CurrentUser.Id : appt.ScheduledBy.Id,
                    AppointmentDateTime = appt.AppointmentDateTime,
                    ClinicId = appt.ClinicId,
                    LengthOfAppointment = appt.LengthOfAppt,
                    PatientId = appt.Patient.ID,
                    PurposeOfVisitId = appt.PurposeOfVisit.Id,
                    OtherInfo = appt.Other
                };

                MessageService.Execute(message).Subscribe(
                    result =>
                    {
                                        // IsBusy is cleared before LoadData, so the refresh that
                                        // follows is not skipped. No completion or error callback
                                        // is given, so IsBusy stays set if no result arrives.
                                        DataSource.IsBusy = false;
                        if (result[0].ResponseType == ResponseType.Ok)
                        {
                                           LoadData();
                        }
                        else
                        {
                            var error = result[0].ResponseCode;
                            // The title comes from ToString, which is "Appointments"; the raw
                            // response code is shown without a resource lookup.
                            WorkspaceService.ShowError(this.ToString(), error);
                        }
                    });
            }
        }

        #endregion

        public override bool TrackPageView()
        {
            return true;
        }

        /// <summary>
        /// Also used as the error title by ExecuteFixAppointmentCommand.
        /// </summary>
        public override string ToString()
        {
            return "Appointments";
        }

        /// <summary>
        /// Subscribes to AppointmentsChangedEvent on the UI thread, watches State.Resources for
        /// changes and loads at once when resources are already present. When State.Resources is
        /// null, nothing is hooked and nothing is loaded here.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
                    this.EventAggregator.Subscribe<AppointmentsChangedEvent>(
                OnAppointmentsChangedEvent,
                ThreadOption.UIThread);

          
            if (State.Resources != null)
            {
                // Every change to the resource collection rebuilds the clinic filter through
                // OnResourcesChanged.
                State.Resources.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnResourcesChanged);
                // clinicFilter is created here, or by GetResourcesFromState if a load runs
                // before this point.
                clinicFilter = new FilterExpression<Appointment>("Clinic", null, FilterMode.Conjunction);
                if (State.Resources.Count > 0)
                {
                    LoadData();
                }
            }

            base.OnNavigatedTo(navigationContext);
        }

        /// <summary>
        /// Runs its work through the dispatcher with BeginInvoke, so the DataSource is built or
        /// refreshed on the UI thread after this method returns. On the first load it builds the
        /// clinic filter, combines the first clinic's predicate with DateExpression, and creates a
        /// view of PageSize rows sorted by DefaultSortExpression. Later loads refresh the current
        /// page. When the view is busy, the method returns before OnCompleted is called.
        /// </summary>
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (DataSource == null)
                {
                    GetResourcesFromState();
                    var newExp = ExtractClinicPredicate().And(DateExpression);
                    DataSource = new DataGridCollectionView<Appointment>("Appointment", AppContext.CurrentDivision.ID, null, PageSize, newExp, DefaultSortExpression);
                }
                else
                {
                    if (DataSource.IsBusy)
                    {
                        return;
                    }

                    // Passing the current page index keeps the user on the same page after the
                    // refresh.
                    int pi = DataSource.PageIndex;
                    DataSource.Refresh(pi);
                }

                if (loadParams.OnCompleted != null)
                {
                    loadParams.OnCompleted();
                }
            });
            
        }

        /// <summary>
        /// Every return to this view reloads, after the base class has handled the revisit.
        /// </summary>
        public override void Revisit(NavigationContext navigationContext)
        {
            base.Revisit(navigationContext);

            LoadData();
        }




        /// <summary>
        /// RefreshCache is always set, so every reload asks for fresh data.
        /// </summary>
        private void LoadData()
        {
            DataLoadCommand.Execute(new DataLoadParameters() { RefreshCache = true });
        }

        /// <summary>
        /// Only the first resource's clinic is used. An empty clinic ID gives a null predicate.
        /// With no resources, the predicate matches only appointments whose ClinicId is null.
        /// </summary>
        private Expression<Func<Appointment, bool>> ExtractClinicPredicate()
        {
            if ((State.Resources != null) && (State.Resources.Count > 0))
            {
                var temp = State.Resources.FirstOrDefault().Resource.HospitalLocation.ID;
                if (!string.IsNullOrEmpty(temp))
                {
                    return x => x.ClinicId == temp;
                }
                return null;
            }
            return x => x.ClinicId == null;
        }

        private void OnResourcesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            GetResourcesFromState();
        }

        /// <summary>
        /// Clears and refills clinicFilter with one entry per distinct resource name, resets
        /// DateExpression to the "Today" predicate, and notifies the view that FilterExpressions
        /// changed.
        /// </summary>
        private void GetResourcesFromState()
        {
            if (clinicFilter == null)
                clinicFilter = new FilterExpression<Appointment>("Clinic", null, FilterMode.Conjunction);
            clinicFilter.Expressions.Clear();

            // Counted after the Clear, so cfCount is 0, and the reload at the end runs whenever at
            // least one clinic entry is added.
            int cfCount = clinicFilter.Expressions.Count();

            if (State.Resources != null)
            foreach (var r in State.Resources)
            {
                var temp = r.Resource.HospitalLocation.ID;
                var name = r.Resource.Name;
                // Resources that share a name get one entry, which filters on the first such
                // resource's clinic.
                if (!clinicFilter.Expressions.Any(x => x.Text == name))
                {
                    clinicFilter.Add(
                            new FilterExpression<Appointment>(name, x => x.ClinicId == temp)
                        );
                }
            }
            // Index 1 is the "Appointments" group and child 0 is "Today", following the yield
            // order in filterExpressions.
            DateExpression = this.FilterExpressions.ToList()[1].Expressions[0].Predicate as Expression<Func<Appointment, bool>>;
            RaisePropertyChanged(() => FilterExpressions);
            // With cfCount at 0, an empty resource list causes no reload, while any resource
            // causes one.
            if (cfCount < clinicFilter.Expressions.Count)
            {
                LoadData();

            }
        }
    }
}
