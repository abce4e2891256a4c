/*
 * Backs a list of one patient's appointments. The first load builds a paged DataGridCollectionView
 * filtered to PatientId, and later loads refresh it. SelectedAppointments drives everything else:
 * the status menu and the select-all checkbox replace its contents, and every change to it, or
 * replacing it, makes the ten selection-dependent commands re-query CanExecute. Those guards check
 * selection count, status, date and ActionCatalog permissions, then open popups through
 * PopupUseCaseService or send a FixAppointment message. Initialize subscribes to
 * AppointmentsChangedEvent for this patient, which reruns DataLoadCommand.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;

    using AutoMapper;

    using FluentDateTime;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.ViewModel;

    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Model;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Views;

    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.ScheduleView;

    using Client.Infrastructure.Controls.ListBoxEx;

    using Client.Infrastructure;
    using Client.Infrastructure.Events;

    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Events;
    using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

    #endregion

    /// <summary>
    /// NonShared creation gives every import a fresh view model, so each one holds its own
    /// selection and its own DataSource.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientAppointmentsViewModel : PatientScopedViewModel
    {
        #region Fields

        /// <summary>
        /// Injected by MEF. CanExecuteCheckIn, CheckOut, Cancel and NoShow read State.Resources, so
        /// it must be set before those commands are queried.
        /// </summary>
        private SchedulerStateViewModel state;
        /// <summary>
        /// Stays null until the first ExecuteLoadCommand creates it on the dispatcher.
        /// SelectAppointmentsByStatus and SelectAllCommand read its SourceCollection, so they need
        /// a completed load.
        /// </summary>
        private DataGridCollectionView<Appointment> dataSource;
        private ObservableCollection<Appointment> selectedAppointments;
        /// <summary>
        /// Backing field for the select-all checkbox. ExecuteSelectAllCommand reads it rather than
        /// toggling it.
        /// </summary>
        private bool selectAllChecked;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Opens report viewers and the check-in, check-out, cancel and no-show popups as child use
        /// cases.
        /// </summary>
        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }

        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        /// <summary>
        /// The setter calls Initialize on the incoming instance before storing it. A null value
        /// therefore throws, and the field is left unchanged.
        /// </summary>
        [Import]
        public SchedulerStateViewModel State
        {
            get { return this.state; }

            set
            {
                value.Initialize();
                this.state = value;
            }
        }

        /// <summary>
        /// The commands are created before SelectedAppointments is assigned. As a result, the
        /// CanExecuteChanged pass raised by that setter already reaches real command objects.
        /// </summary>
        public PatientAppointmentsViewModel()
        {
            this.SelectAppointmentsByStatus = new DelegateCommand<RadRoutedEventArgs>(this.OnSelectAppointmentsByStatus);
            this.SelectAllCommand = new DelegateCommand(this.ExecuteSelectAllCommand);
            this.PrintAppointmentLetterCommand = new DelegateCommand(this.OnPrintAppointmentLetterCommand, this.CanExecutePrintAppointmentLetter);
            this.PrintFutureAppointmentLetterCommand = new DelegateCommand(this.OnPrintFutureAppointmentLetterCommand,this.CanExecutePrintFutureAppointmentLetter);
            this.PrintNoShowLetterCommand = new DelegateCommand(this.OnPrintNoShowLetterCommand, this.CanExecutePrintNoShowLetter);
            this.PrintCancelClinicLetterCommand = new DelegateCommand(this.OnPrintCancelClinicLetterCommand, this.CanExecutePrintCancelClinicLetter);
            this.PrintCancelPatientLetterCommand = new DelegateCommand(this.OnPrintCancelPatientLetterCommand, this.CanExecuteCancelPatientLetter);

            this.CheckInAppointmentCommand = new DelegateCommand<object>(this.ExecuteCheckInAppointment, this.CanExecuteCheckIn);
            this.CheckOutAppointmentCommand = new DelegateCommand<object>(this.ExecuteCheckOutAppointment, this.CanExecuteCheckOut);
            this.CancelAppointmentCommand = new DelegateCommand<object>(this.ExecuteCancelAppointment, this.CanExecuteCancel);
            this.NoShowAppointmentCommand = new DelegateCommand<object>(this.ExecuteNoShowAppointment, this.CanExecuteNoShow);
            this.FixAppointmentCommand = new DelegateCommand<object>(this.ExecuteFixAppointmentCommand, this.CanExecuteFixAppointmentCommand);
            
            // Assigning through the property, not the field, hooks CollectionChanged so that later
            // Clear and AddRange calls re-evaluate the commands.
            this.SelectedAppointments = new ObservableCollection<Appointment>();

            // Created here so views can bind to them. Nothing in this class raises either request.
            this.ConfirmationRequest = new InteractionRequest<Confirmation>();
            this.ErrorNotificationRequest = new InteractionRequest<Confirmation>();
        }

        #endregion

        #region Public Properties

        public DataGridCollectionView<Appointment> DataSource
        {
            get { return this.dataSource; }

            set
            {
                this.dataSource = value;
                this.RaisePropertyChanged(() => this.DataSource);
            }
        }

        /// <summary>
        /// The setter detaches the handler from the old collection before attaching it to the new
        /// one. The old collection then stops driving CanExecute, and the new collection is never
        /// hooked twice.
        /// </summary>
        public ObservableCollection<Appointment> SelectedAppointments
        {
            get { return this.selectedAppointments; }

            set
            {
                if (this.selectedAppointments != null)
                    this.selectedAppointments.CollectionChanged -= this.OnSelectedAppointmentsCollectionChanged;
                this.selectedAppointments = value;
                if (this.selectedAppointments != null)
                    this.selectedAppointments.CollectionChanged += this.OnSelectedAppointmentsCollectionChanged;
                this.RaisePropertyChanged(() => this.SelectedAppointments);
                this.RaiseSelectionCommandsCanExecuteChanged();
            }
        }

        /// <summary>
        /// Any add, remove or reset on the selection can change whether a command is allowed. Every
        /// change is therefore treated the same way.
        /// </summary>
        private void OnSelectedAppointmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaiseSelectionCommandsCanExecuteChanged();
        }

        /// <summary>
        /// Covers the ten selection-dependent commands, but not SelectAppointmentsByStatus or
        /// SelectAllCommand, which have no CanExecute. The cast skips anything that is not a Prism
        /// DelegateCommandBase, including a command that is still null.
        /// </summary>
        private void RaiseSelectionCommandsCanExecuteChanged()
        {
            foreach (var command in new ICommand[] { this.PrintAppointmentLetterCommand, this.PrintFutureAppointmentLetterCommand, this.PrintNoShowLetterCommand, this.PrintCancelClinicLetterCommand, this.PrintCancelPatientLetterCommand, this.CheckInAppointmentCommand, this.CheckOutAppointmentCommand, this.CancelAppointmentCommand, this.NoShowAppointmentCommand, this.FixAppointmentCommand })
            {
                var delegateCommand = command as DelegateCommandBase;
                if (delegateCommand != null)
                    delegateCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Every read returns a new collection built by running the iterator again. Bindings get
        /// fresh FilterExpression instances rather than a shared list.
        /// </summary>
        public ObservableCollection<FilterExpression<Appointment>> FilterExpressions
        {
            get { return new ObservableCollection<FilterExpression<Appointment>>(this.filterExpressions); }
        }

        /// <summary>
        /// Yields one exclusive root group with three children. Past and Future split at 00:01
        /// today. For example, an appointment yesterday at 23:00 is Past, while one today at 08:00
        /// or tomorrow is Future. All has no predicate.
        /// </summary>
        private IEnumerable<FilterExpression<Appointment>> filterExpressions
        {
            get
            {
                yield return
                    new FilterExpression<Appointment>("Appointments",
                        filterMode: FilterMode.Exclusive)
                        .Add(new FilterExpression<Appointment>("All"))
                        .Add(new FilterExpression<Appointment>("Past", x => x.AppointmentDateTime < DateTime.Today.AddMinutes(1)))
                        .Add(new FilterExpression<Appointment>("Future", x => x.AppointmentDateTime >= DateTime.Today.AddMinutes(1)));
            }
        }

        /// <summary>
        /// Like FilterExpressions, each read builds a new collection from the iterator below.
        /// </summary>
        public ObservableCollection<ISortExpression> SortExpressions
        {
            get { return new ObservableCollection<ISortExpression>(this.sortExpressions); }
        }

        /// <summary>
        /// Both date entries sort on the ID string and differ only in direction. Clinic sorts on
        /// Clinic.Name and needs a non-null Clinic on each appointment.
        /// </summary>
        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<Appointment, string>("Date Descending", x => x.ID, ListSortDirection.Descending);
                yield return new SortExpression<Appointment, string>("Date Ascending", x => x.ID, ListSortDirection.Ascending);
                yield return new SortExpression<Appointment, string>("Clinic", x => x.Clinic.Name, ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// The first yielded entry, "Date Descending", becomes the initial sort of DataSource in
        /// ExecuteLoadCommand. Each read creates a new instance.
        /// </summary>
        public ISortExpression DefaultSortExpression
        {
            get { return this.SortExpressions.First(); }
        }

        #endregion

        #region SelectAppointmentsByStatus Command

        public ICommand SelectAppointmentsByStatus { get; private set; }

        /// <summary>
        /// Acts only when the event source is a RadMenuItem. It matches the header text exactly and
        /// case-sensitively, so any other header, such as "All", does nothing. Each branch clears
        /// the selection before adding, so the result replaces the selection rather than adding to
        /// it.
        /// </summary>
        private void OnSelectAppointmentsByStatus(RadRoutedEventArgs eventArgs)
        {
            if (eventArgs.Source is RadMenuItem)
            {
                switch (((RadMenuItem)eventArgs.Source).Header.ToString())
                {
                    // Selects everything in the source collection and ticks the select-all
                    // checkbox. The guard avoids a redundant property notification when the
                    // checkbox is already ticked.
                    case "ALL":
                        this.SelectedAppointments.Clear();
                        this.SelectedAppointments.AddRange(this.DataSource.SourceCollection.Cast<Appointment>());
                        if (!this.SelectAllChecked)
                            this.SelectAllChecked = true; 
                        break;
                    // Empties the selection and unticks select-all, mirroring the ALL branch.
                    case "NONE":
                        this.SelectedAppointments.Clear();
                        if (this.SelectAllChecked)
                            this.SelectAllChecked = false;
                        break;
                    // This and the status cases below leave SelectAllChecked as it is. The
                    // checkbox can therefore stay ticked while only some appointments are
                    // selected.
                    case "SCHEDULED":
                        this.SelectedAppointments.Clear();
                        this.SelectedAppointments.AddRange(from x in this.DataSource.SourceCollection.Cast<Appointment>()
                                                           where x.BrinotecStatus == BrinotecStatus.Scheduled
                                                           select x);
                        break;
                    case "CHECKED IN":
                        this.SelectedAppointments.Clear();
                        this.SelectedAppointments.AddRange(from x in this.DataSource.SourceCollection.Cast<Appointment>()
                                                           where x.BrinotecStatus == BrinotecStatus.CheckedIn
                                                           select x);
                        break;
                    case "CHECKED OUT":
                        this.SelectedAppointments.Clear();
                        this.SelectedAppointments.AddRange(from x in this.DataSource.SourceCollection.Cast<Appointment>()
                                                           where x.BrinotecStatus == BrinotecStatus.CheckedOut
                                                           select x);
                        break;
                    case "NO-SHOW":
                        this.SelectedAppointments.Clear();
                        this.SelectedAppointments.AddRange(from x in this.DataSource.SourceCollection.Cast<Appointment>()
                                                           where x.BrinotecStatus == BrinotecStatus.NoShow
                                                           select x);
                        break;
                    case "CANCELLED BY CLINIC":
                        this.SelectedAppointments.Clear();
                        this.SelectedAppointments.AddRange(from x in this.DataSource.SourceCollection.Cast<Appointment>()
                                                           where x.BrinotecStatus == BrinotecStatus.CancelledByClinic
                                                           select x);
                        break;
                    case "CANCELLED BY PATIENT":
                        this.SelectedAppointments.Clear();
                        this.SelectedAppointments.AddRange(from x in this.DataSource.SourceCollection.Cast<Appointment>()
                                                           where x.BrinotecStatus == BrinotecStatus.CancelledByPatient
                                                           select x);
                        break;
                }
            }
        }

       #endregion

        #region SelectAll Command

        public ICommand SelectAllCommand { get; private set; }

        public bool SelectAllChecked
        {
            get { return this.selectAllChecked; }
            set
            {
                this.selectAllChecked = value;
                this.RaisePropertyChanged(() => SelectAllChecked);
            }
        }

        /// <summary>
        /// The checkbox binding has already written the new SelectAllChecked value when this runs.
        /// Ticked means everything in the source collection; unticked leaves the selection empty.
        /// </summary>
        private void ExecuteSelectAllCommand()
        {
            this.SelectedAppointments.Clear();

            if (this.SelectAllChecked)
                this.SelectedAppointments.AddRange(this.DataSource.SourceCollection.Cast<Appointment>());
        }

        #endregion

        #region PrintAppointmentLetter Command


        public ICommand PrintAppointmentLetterCommand { get; private set; }

        public ICommand PrintFutureAppointmentLetterCommand { get; private set; }

        public ICommand PrintNoShowLetterCommand { get; set; }

        public ICommand PrintCancelClinicLetterCommand { get; set; }

        public ICommand PrintCancelPatientLetterCommand { get; set; }

        /// <summary>
        /// Allowed only when the selection is non-empty and every selected appointment is
        /// Scheduled. A single appointment in any other status disables it, and so does an empty
        /// selection.
        /// </summary>
        private bool CanExecutePrintAppointmentLetter()
        {
            return this.SelectedAppointments != null && this.SelectedAppointments.Count > 0 &&
                !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled);
        }

        private void OnPrintAppointmentLetterCommand()
        {
            this.ShowLetterReport("P", ReportExportType.Pdf);
        }

        /// <summary>
        /// Always true: the future list report uses PatientId rather than the selection.
        /// </summary>
        private bool CanExecutePrintFutureAppointmentLetter()
        {
            return true;
        }

        private void OnPrintFutureAppointmentLetterCommand()
        {
            this.ShowLetterReport("F", ReportExportType.Pdf);
        }

        /// <summary>
        /// Same pattern as the other letter guards, but every selected appointment must be
        /// CancelledByPatient.
        /// </summary>
        private bool CanExecuteCancelPatientLetter()
        {
            return this.SelectedAppointments != null && this.SelectedAppointments.Count > 0 &&
                !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.CancelledByPatient);
        }

        private void OnPrintCancelPatientLetterCommand()
        {
            this.ShowLetterReport("A", ReportExportType.Pdf);
        }

        /// <summary>
        /// Every selected appointment must be CancelledByClinic.
        /// </summary>
        private bool CanExecutePrintCancelClinicLetter()
        {
            return this.SelectedAppointments != null && this.SelectedAppointments.Count > 0 &&
                !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.CancelledByClinic);
        }

        private void OnPrintCancelClinicLetterCommand()
        {
            this.ShowLetterReport("C", ReportExportType.Pdf);
        }

        /// <summary>
        /// Every selected appointment must be NoShow.
        /// </summary>
        private bool CanExecutePrintNoShowLetter()
        {
            return this.SelectedAppointments != null && this.SelectedAppointments.Count > 0 &&
                !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.NoShow);
        }

        private void OnPrintNoShowLetterCommand()
        {
            this.ShowLetterReport("N", ReportExportType.Pdf);
        }

        /// <summary>
        /// A null selection returns early on both branches, including "F", which does not read the
        /// selection. "F" opens the patient appointment list for PatientId. Any other code opens
        /// the letters report, with that code passed as rpLetterType and the selected appointment
        /// IDs passed as arguments.
        /// </summary>
        private void ShowLetterReport(string letterType, ReportExportType exports)
        {
            if (this.SelectedAppointments == null)
                return;

            if (letterType == "F")
            {
                // The same id string is passed as the PatientId report parameter and as the viewer
                // argument.
                string id = this.PatientId.ToString();

                ReportItem reportItem = new ReportItem()
                {
                    Name = "Future Appointment List",
                    ReportName = "Brinotec.Modules.Scheduling.Reports.PatientAppointmentList, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    ReportParam = new ReportParam[] { 
                        new ReportParam("PatientId", id),
                        new ReportParam("rpReportName", "Future Appointment List"),
                        new ReportParam("PatientName", this.PatientName),
                        new ReportParam("PatientHrcn", this.PatientHrn)
                    },
                    ExportType = exports,
                };

                this.PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer",
                        reportItem, id);
            }
            else
            {
                // An empty or null PatientHrn is sent as "." rather than as an empty string.
                ReportItem reportItem = new ReportItem()
                {
                    Name = "Print Pre-Appointment Letter(s)",
                    ReportName = "Brinotec.Modules.Scheduling.Reports.PrintApptLettersReport, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    ReportParam = new ReportParam[] { 
                       new ReportParam("rpLetterType", letterType),
                       new ReportParam("rpPatientHrn", string.IsNullOrEmpty(PatientHrn)? ".":PatientHrn)
                    },
                    ExportType = exports,
                };

                // The IDs follow the order of SelectedAppointments. For example, two selected
                // appointments with IDs "101" and "102" become the array {"101","102"}.
                string[] paramArgs = this.SelectedAppointments.Select(x => x.ID).ToArray();
                this.PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer",
                       reportItem, paramArgs);
            }
        }
        #endregion

        #region FixAppointment Command

        public ICommand FixAppointmentCommand { get; private set; }

        /// <summary>
        /// Requires the CanCreateBlock permission from ActionCatalog. After that, it requires
        /// exactly one non-null selected appointment.
        /// </summary>
        private bool CanExecuteFixAppointmentCommand(object obj)
        {
            if (!this.ActionCatalog.CanExecute("CanCreateBlock"))
                return false;

            return this.SelectedAppointments.Count == 1 &&
                this.SelectedAppointments.FirstOrDefault() != null;
        }

        /// <summary>
        /// Does nothing, without any message, when the appointment has no Patient or no
        /// PurposeOfVisit. Otherwise it sends a FixAppointment copied from the selected appointment
        /// and marks DataSource busy until the reply arrives.
        /// </summary>
        private void ExecuteFixAppointmentCommand(object obj)
        {
            var appt = this.SelectedAppointments.FirstOrDefault();

            if (appt != null && appt.Patient != null && appt.PurposeOfVisit != null)
            {
                this.DataSource.IsBusy = true;

                var fixAppointment = new FixAppointment()
                {
                    ScheduledBy = appt.ScheduledBy == null ? this.AppContext.CurrentUser.Id : appt.ScheduledBy.Id,
                    AppointmentDateTime = appt.AppointmentDateTime,
                    ClinicId = appt.ClinicId,
                    LengthOfAppointment = appt.LengthOfAppt,
                    PatientId = appt.Patient.ID,
                    PurposeOfVisitId = appt.PurposeOfVisit.Id,
                    OtherInfo = appt.Other
                };
                // Only the first response in the result is inspected. IsBusy is cleared before
                // branching, so the Refresh on success is not skipped by the busy check in
                // ExecuteLoadCommand.
                this.MessageService.Execute(fixAppointment).Subscribe(result =>
                    {
                        this.DataSource.IsBusy = false;

                        if (result[0].ResponseType == ResponseType.Success)
                        {
                            this.DataSource.Refresh();
                        }
                        else
                        {
                            string errorMessage = result[0].ResponseCode;

                            // ToString returns "Appointments", which is passed here along with the
                            // server's ResponseCode.
                            this.WorkspaceService.ShowError(this.ToString(), errorMessage);
                        }
                    });
            }
        }
        #endregion

        #region CheckIn Command

        public ICommand CheckInAppointmentCommand { get; private set; }

        public ICommand CheckOutAppointmentCommand { get; private set; }

        public ICommand CancelAppointmentCommand { get; private set; }

        public ICommand NoShowAppointmentCommand { get; private set; }

        /// <summary>
        /// Needs exactly one selected appointment, so the Any checks below test only that
        /// appointment. The resource lookup matches the appointment's ClinicId against each
        /// resource's HospitalLocation.ID, and passes null to the permission check when nothing
        /// matches. The date rule blocks any appointment after the end of today. For example, one
        /// tomorrow at 09:00 is refused, while one earlier today or on a past day is allowed.
        /// </summary>
        private bool CanExecuteCheckIn(object obj)
        {
            if (this.SelectedAppointments.Count == 1)
            {
                var appt = this.SelectedAppointments.First();
                var resourceForHospLoc = this.State.Resources.FirstOrDefault(x => x.Resource != null && x.Resource.HospitalLocation != null && x.Resource.HospitalLocation.ID == appt.ClinicId);

                // CanModifyAppointments
                if (!this.ActionCatalog.CanExecute("CanModifyAppointments", resourceForHospLoc))
                    return false;

                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled) &&
                    !this.SelectedAppointments.Any(x => x.AppointmentDateTime.IsAfter(DateTime.Now.EndOfDay()));
            }
            else
                return false;
        }

        /// <summary>
        /// Same permission lookup as check-in, but the appointment must be CheckedIn, and there is
        /// no date limit.
        /// </summary>
        private bool CanExecuteCheckOut(object obj)
        {
            if (this.SelectedAppointments.Count == 1)
            {
                var appt = this.SelectedAppointments.First();
                var resourceForHospLoc = this.State.Resources.FirstOrDefault(x => x.Resource != null && x.Resource.HospitalLocation != null && x.Resource.HospitalLocation.ID == appt.ClinicId);

                // CanModifyAppointments
                if (!this.ActionCatalog.CanExecute("CanModifyAppointments", resourceForHospLoc))
                    return false;

                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.CheckedIn);
            }
            else
                return false;
        }

        /// <summary>
        /// The appointment must be Scheduled. Unlike check-in and no-show, a cancel is allowed for
        /// any date.
        /// </summary>
        private bool CanExecuteCancel(object obj)
        {
            if (this.SelectedAppointments.Count == 1)
            {
                var appt = this.SelectedAppointments.First();
                var resourceForHospLoc = this.State.Resources.FirstOrDefault(x => x.Resource != null && x.Resource.HospitalLocation != null && x.Resource.HospitalLocation.ID == appt.ClinicId);

                // CanModifyAppointments
                if (!this.ActionCatalog.CanExecute("CanModifyAppointments", resourceForHospLoc))
                    return false;

                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled);
            }
            else
                return false;
        }

        /// <summary>
        /// Same rules as check-in: Scheduled, and not after the end of today.
        /// </summary>
        private bool CanExecuteNoShow(object obj)
        {
            if (this.SelectedAppointments.Count == 1)
            {
                var appt = this.SelectedAppointments.First();
                var resourceForHospLoc = this.State.Resources.FirstOrDefault(x => x.Resource != null && x.Resource.HospitalLocation != null && x.Resource.HospitalLocation.ID == appt.ClinicId);

                // CanModifyAppointments
                if (!this.ActionCatalog.CanExecute("CanModifyAppointments", resourceForHospLoc))
                    return false;

                return !this.SelectedAppointments.Any(x => x.BrinotecStatus != BrinotecStatus.Scheduled) &&
                    !this.SelectedAppointments.Any(x => x.AppointmentDateTime.IsAfter(DateTime.Now.EndOfDay()));
            }
            else
                return false;
        }

        /// <summary>
        /// First() relies on CanExecuteCheckOut having required exactly one selection. End is
        /// derived from LengthOfAppt in minutes. For example, a start of 09:30 with a length of 45
        /// gives an End of 10:15.
        /// </summary>
        private void ExecuteCheckOutAppointment(object obj)
        {
            var appt = this.SelectedAppointments.First();

            ScheduleViewAppointment apptInfo = new ScheduleViewAppointment()
            {
                AppointmentData = appt,
                Start = appt.AppointmentDateTime,
                End = appt.AppointmentDateTime.AddMinutes(appt.LengthOfAppt),
            };

            this.PopupUseCaseService.OpenChildUseCase<CheckOutAppointmentView>("CheckOutAppointmentView", apptInfo);
        }

        /// <summary>
        /// Wraps the single selected appointment the same way as check-out, then opens the check-in
        /// popup.
        /// </summary>
        private void ExecuteCheckInAppointment(object obj)
        {
            var appt = this.SelectedAppointments.First();

            ScheduleViewAppointment apptInfo = new ScheduleViewAppointment()
            {
                AppointmentData = appt,
                Start = appt.AppointmentDateTime,
                End = appt.AppointmentDateTime.AddMinutes(appt.LengthOfAppt),
            };

            this.PopupUseCaseService.OpenChildUseCase<CheckInAppointmentView>("CheckInAppointmentView", apptInfo);
        }

        /// <summary>
        /// Same wrapping as the other status actions. CanExecuteCancel guarantees one Scheduled
        /// appointment.
        /// </summary>
        private void ExecuteCancelAppointment(object obj)
        {
            var appt = this.SelectedAppointments.First();

            ScheduleViewAppointment apptInfo = new ScheduleViewAppointment()
            {
                AppointmentData = appt,
                Start = appt.AppointmentDateTime,
                End = appt.AppointmentDateTime.AddMinutes(appt.LengthOfAppt),
            };

            this.PopupUseCaseService.OpenChildUseCase<CancelAppointmentView>("CancelAppointmentView", apptInfo);
        }

        /// <summary>
        /// Same wrapping. CanExecuteNoShow guarantees one Scheduled appointment dated no later than
        /// today.
        /// </summary>
        private void ExecuteNoShowAppointment(object obj)
        {
            var appt = this.SelectedAppointments.First();

            ScheduleViewAppointment apptInfo = new ScheduleViewAppointment()
            {
                AppointmentData = appt,
                Start = appt.AppointmentDateTime,
                End = appt.AppointmentDateTime.AddMinutes(appt.LengthOfAppt),
            };

            this.PopupUseCaseService.OpenChildUseCase<NoShowAppointmentView>("NoShowAppointmentView", apptInfo);
        }

        private void MarkAppointmentsAsNoShow()
        {
        }
        #endregion

        #region Public Methods



        public override string ToString()
        {
            return "Appointments";
        }

        /// <summary>
        /// The base initialization runs first, then the subscription is added. Passing false for
        /// keepSubscriberReferenceAlive makes Prism hold this view model weakly, so the
        /// subscription alone does not keep it alive. Handlers run on the UI thread.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            this.EventAggregator.Subscribe<AppointmentsChangedEvent>(OnAppointmentsChangedEvent, ThreadOption.UIThread,
                                                                          false,
                                                                          FilterPredicate);
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// The first call creates DataSource on the dispatcher. It is scoped to the current
        /// division and PatientId, uses the default sort, and invokes OnCompleted after the view
        /// exists. Later calls do nothing while the view is busy and otherwise refresh it; that
        /// branch never invokes OnCompleted.
        /// </summary>
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (this.DataSource == null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.DataSource = new DataGridCollectionView<Appointment>("Appointment",
                                                                                   this.AppContext.CurrentDivision.ID,
                                                                                   this.PatientId,
                                                                                   20,
                                                                                   x => x.PatientId == this.PatientId,
                                                                                   this.DefaultSortExpression);

                    if (loadParams.OnCompleted != null)
                        loadParams.OnCompleted();
                });
            }
            else
            {
                if (this.DataSource.IsBusy)
                    return;

                this.DataSource.Refresh();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Asks the base DataLoadCommand for a load with RefreshCache set.
        /// </summary>
        public void OnAppointmentsChangedEvent(AppointmentsChangedEvent e)
        {
            // 1 - Clear the cached data if any
            this.DataLoadCommand.Execute(new DataLoadParameters()
            {
                RefreshCache = true
            });
        }

        /// <summary>
        /// Lets through only events carrying at least one appointment for this patient. An event
        /// with an empty appointment list is dropped.
        /// </summary>
        public bool FilterPredicate(AppointmentsChangedEvent arg)
        {
            return arg.Appointments.Any(x => x.PatientId == this.PatientId);
        }

        #endregion
    }
}
