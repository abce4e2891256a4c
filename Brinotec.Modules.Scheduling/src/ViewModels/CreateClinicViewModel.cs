/*
 * Backs the popup that creates a clinic. Initialize loads the division, stop-code and
 * display-increment lookup lists as one combined stream, then starts dirty tracking and
 * validation. Every editable property setter re-runs validation. The default command validates and
 * then uses AutoMapper to copy this view model onto a CreateClinic message, which it sends. On
 * success it opens the scheduling configuration view for the new clinic id and closes the popup;
 * on failure it shows a localized error. Both outcomes, and a thrown error, finish by completing
 * DefaultCommandCompletedObserver.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;

    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Resources;
    using Brinotec.Modules.Scheduling.Validators;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;

    using System.ComponentModel.Composition;
    using Brinotec.Client.Infrastructure.Extensions;

    using Telerik.Windows.Controls;

    /// <summary>
    /// NonShared creation tells MEF to build a fresh instance for each import, so each popup gets
    /// its own field values.
    /// </summary>
    [Export,PartCreationPolicy(CreationPolicy.NonShared)]
    public class CreateClinicViewModel : PopupValidatingViewModel
    {
        private string name;
        private string abbreviation;
        private string divisionId;
        private MedicalCenterDivision selectedDivision;
        private string stopCodeId;
        private bool nonCountClinic;
        private bool clinicMeetsAtThisFacility;
        private int? lengthOfAppointment;
        private string displayIncrementsPerHourId;
        private int? maxOverbooksPerDay;
        private int? allowableConsecutiveNoShows;
        private int? maxDaysForFutureBooking;
        private List<MedicalCenterDivision> divisionList;
        private List<ReferenceData> stopCodeList;
        private List<ReferenceData> displayIncrementsPerHourList;

        /// <summary>
        /// Validator is assigned here so it exists before Initialize or any setter calls Validate.
        /// The two lists start empty so their bindings have a non-null source until the lookup data
        /// arrives.
        /// </summary>
        public CreateClinicViewModel()
        {
            Validator = new CreateClinicViewModelValidator();
            DivisionList = new List<MedicalCenterDivision>();
            StopCodeList = new List<ReferenceData>();
        }

        /// <summary>
        /// IsBusy stays true from here until the combined lookup stream completes.
        /// </summary>
        public override void Initialize(params object[] args)
        {
            IsBusy = true;
            var divisions = DataQueryService.GetDataItems<MedicalCenterDivision>("MedicalCenterDivision").Buffered(500);
            // CombineLatest emits only after all three sources have produced a value, and again on
            // each later value from any of them. The casts depend on the array order: index 0 is
            // divisions, 1 is stop codes, 2 is display increments. An `as` cast yields null if a
            // source emits some other type.
            Observable.CombineLatest(new IObservable<object>[] { divisions, Ref.ClinicStop, Ref.DisplayIncrementsPerHour }).Subscribe(xlist =>
            {
                DivisionList = xlist[0] as List<MedicalCenterDivision>;
                StopCodeList = xlist[1] as List<ReferenceData>;
                DisplayIncrementsPerHourList = xlist[2] as List<ReferenceData>;
                // Called after the three lists are assigned, so those assignments happen before
                // tracking starts. Each later emission repeats both calls.
                BeginDirtyTracking();
                Validate();
            },
            () =>
            {
                IsBusy = false;
            });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // An invalid form returns here, before IsBusy is set or any message is sent.
            if (!Validate()) return;
            IsBusy = true;
            var createClinicMessage = new CreateClinic();
            // Fills the message from this view model's properties, so the message's member names
            // must have a configured mapping from these properties.
            AutoMapper.Mapper.Map(this, createClinicMessage);

            MessageService.Execute(createClinicMessage).Subscribe(res =>
            {
                IsBusy = false;
                // Only the first response in the result is inspected.
                if (res[0].ResponseType == ResponseType.Success)
                {
                    var clinicId = res[0].EntityId;
                    // With an empty or null id, the configuration view is skipped but the popup
                    // still closes.
                    if (!string.IsNullOrEmpty(clinicId))
                    {
                        // The new clinic id is passed to the configuration view under the
                        // HospitalLocationId query key.
                        var query = new UriQuery { { "HospitalLocationId", clinicId } };
                        this.WorkspaceService.OpenApplicationUseCase("SchedulingConfigurationEditView", query, result => {});
                    }
                    
                    // Closing is queued on the UI dispatcher, because this subscription callback
                    // is not guaranteed to run on the UI thread.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                              this.PopupUseCaseService.CloseChildUseCase(this));
                }
                else
                {
                    // The response code is used as a resource key. GetString returns null for a
                    // code that has no entry.
                    var errorCode = res[0].ResponseCode;
                    WorkspaceService.ShowError(this.ToString(), SchedulingErrorStrings.ResourceManager.GetString(errorCode));
                }
                // Signalled on both the success and failure branches, so callers waiting on the
                // command are released either way.
                this.DefaultCommandCompletedObserver.OnCompleted();
            },
            ex =>
            {
                // The error path also clears IsBusy and signals completion. The popup stays open
                // so the user can retry or cancel.
                IsBusy = false;
                WorkspaceService.ShowError(this.ToString(), ex.Message);
                this.DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        /// <summary>
        /// This text is the title passed to ShowError in both error paths.
        /// </summary>
        public override string ToString()
        {
            return "Create New Clinic";
        }

        protected override void ExecuteCancelCommand()
        {
            // Closes the popup without sending anything; entered values are discarded.
            this.PopupUseCaseService.CloseChildUseCase(this);
        }

        /// <summary>
        /// This setter and the other editable setters below follow the same order: store the value,
        /// raise the change, then Validate, so errors update as soon as a bound value changes.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                RaisePropertyChanged(() => this.Name);
                Validate();
            }
        }

        public string Abbreviation
        {
            get { return this.abbreviation; }
            set
            {
                this.abbreviation = value;
                RaisePropertyChanged(() => this.Abbreviation);
                Validate();
            }
        }

        public string DivisionId
        {
            get { return this.divisionId; }
            set
            {
                this.divisionId = value;
                RaisePropertyChanged(() => this.DivisionId);
                this.Validate();
            }
        }

        /// <summary>
        /// SelectedDivision and DivisionId are stored separately; neither setter updates the other.
        /// </summary>
        public MedicalCenterDivision SelectedDivision
        {
            get { return this.selectedDivision; }
            set
            {
                this.selectedDivision = value;
                RaisePropertyChanged(() => this.SelectedDivision);
                this.Validate();
            }
        }

        public string StopCodeId
        {
            get { return this.stopCodeId; }
            set
            {
                this.stopCodeId = value;
                RaisePropertyChanged(() => this.StopCodeId);
                this.Validate();
            }
        }

        public bool NonCountClinic
        {
            get { return this.nonCountClinic; }
            set
            {
                this.nonCountClinic = value;
                RaisePropertyChanged(() => this.NonCountClinic);
                this.Validate();
            }
        }

        public bool ClinicMeetsAtThisFacility
        {
            get { return this.clinicMeetsAtThisFacility; }
            set
            {
                this.clinicMeetsAtThisFacility = value;
                RaisePropertyChanged(() => this.ClinicMeetsAtThisFacility);
                this.Validate();
            }
        }

        public int? LengthOfAppointment
        {
            get { return this.lengthOfAppointment; }
            set
            {
                this.lengthOfAppointment = value;
                RaisePropertyChanged(() => this.LengthOfAppointment);
                Validate();
            }
        }

        public string DisplayIncrementsPerHourId
        {
            get { return this.displayIncrementsPerHourId; }
            set
            {
                this.displayIncrementsPerHourId = value;
                RaisePropertyChanged(() => this.DisplayIncrementsPerHourId);
                this.Validate();
            }
        }

        public int? MaxOverbooksPerDay
        {
            get { return this.maxOverbooksPerDay; }
            set
            {
                this.maxOverbooksPerDay = value;
                RaisePropertyChanged(() => this.MaxOverbooksPerDay);
                this.Validate();
            }
        }

        public int? AllowableConsecutiveNoShows
        {
            get { return this.allowableConsecutiveNoShows; }
            set
            {
                this.allowableConsecutiveNoShows = value;
                RaisePropertyChanged(() => this.AllowableConsecutiveNoShows);
                this.Validate();
            }
        }

        public int? MaxDaysForFutureBooking
        {
            get { return this.maxDaysForFutureBooking; }
            set
            {
                this.maxDaysForFutureBooking = value;
                RaisePropertyChanged(() => this.MaxDaysForFutureBooking);
                Validate();
            }
        }

        /// <summary>
        /// The three list setters raise change notification but do not validate, unlike the
        /// editable fields.
        /// </summary>
        public List<MedicalCenterDivision> DivisionList
        {
            get
            {
                return this.divisionList;
            }

            set
            {
                this.divisionList = value;
                this.RaisePropertyChanged(() => this.DivisionList);
            }
        }

        public List<ReferenceData> StopCodeList
        {
            get
            {
                return stopCodeList;
            }

            set
            {
                this.stopCodeList = value;
                this.RaisePropertyChanged(() => this.StopCodeList);
            }
        }

        public List<ReferenceData> DisplayIncrementsPerHourList
        {
            get
            {
                return displayIncrementsPerHourList;
            }
            set
            {
                this.displayIncrementsPerHourList = value;
                this.RaisePropertyChanged(() => this.DisplayIncrementsPerHourList);
            }
        }

    }
}
