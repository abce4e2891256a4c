/*
 * Edits one patient's death information: it loads the patient profile together with the state
 * reference list, lets the user enter a death date, time, cause, certificate number and state, and
 * sends the result as a ChangePatientDeathInfo message. Initialize must run first. It copies the
 * loaded profile onto the view model's properties through Demographics, derives DeathTime from the
 * stored date, and only then starts dirty tracking. DateOfDeath and DeathTime share the time of
 * day between them: each setter rewrites the other, through the shared deathTime field and
 * DateOfDeath, so the date always carries the time the user entered. Saving goes through
 * ExecuteDefaultCommand. Clearing needs a supervisor action and a confirmation before the fields
 * are nulled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;
using System.Reactive.Linq;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism;
using Telerik.Windows.Controls;
using System.Windows.Input;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class DeathInfoEditViewModel : PatientWorkspaceEditViewModel
    {
        public DeathInfoEditViewModel()
        {
            Validator = new DeathInfoEditViewModelValidator();

            IcdDiagnosisSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnIcdDiagnosisSearch);

            ClearDeathInfoCommand = new DelegateCommand(OnClearDeathInfo);

            IcdDiagnosisSearchResults = new ObservableCollection<ReferenceData>();

            // Range for dates of death. MaxDateValue is today at midnight when the view model is
            // created, and it is not refreshed afterwards.
            MinDateValue = new DateTime(1870, 12, 31);
            MaxDateValue = DateTime.Today;

            // Assigned to the field, so no property change is raised during construction.
            isClearingDeathInfo = false;   
        }

        List<ReferenceData> stateList;
        public List<ReferenceData> StateList
        {
            get { return stateList; }
            set
            {
                this.stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }

        IcdDiagnosis underlyingCauseOfDeath;
        public IcdDiagnosis UnderlyingCauseOfDeath
        {
            get
            {
                return underlyingCauseOfDeath;
            }
            set
            {
                underlyingCauseOfDeath = value;
                RaisePropertyChanged(() => UnderlyingCauseOfDeath);
            }
        }

        bool isClearingDeathInfo;
        public bool IsClearingDeathInfo
        {
            get
            {
                return isClearingDeathInfo;
            }
            set
            {
                isClearingDeathInfo = value;
                RaisePropertyChanged(() => IsClearingDeathInfo);
            }
        }

        bool showDeathInfo;
        public bool ShowDeathInfo
        {
            get
            {
                return showDeathInfo;
            }
            set
            {
                showDeathInfo = value;
                RaisePropertyChanged(() => ShowDeathInfo);
            }
        }

        bool canClearDeathInfo;
        public bool CanClearDeathInfo
        {
            get
            {
                return canClearDeathInfo;
            }
            set
            {
                canClearDeathInfo = value;
                RaisePropertyChanged(() => CanClearDeathInfo);
            }
        }

        /// <summary>
        /// Write-only entry point for a loaded profile. A null profile is ignored, so nothing
        /// already on the view model is reset. AutoMapper copies matching members onto this view
        /// model, and each of those setters runs Validate. UnderlyingCauseOfDeath is then assigned
        /// explicitly after the map.
        /// </summary>
        public PatientsProfile Demographics
        {
            set
            {
                if (value == null)
                    return;

                Mapper.Map(value, this);

                UnderlyingCauseOfDeath = value.UnderlyingCauseOfDeath;

                // if we have a prelim date, expand the death info panel
                ShowDeathInfo = value.PreliminaryDateOfDeath.HasValue ? true : false;
            }
        }

        TimeSpan? deathTime;

        public DateTime MaxDateValue { get; set; }
        public DateTime MinDateValue { get; set; }

        /// <summary>
        /// Setting a time also rewrites the time part of DateOfDeath, and only when a date already
        /// exists. A zero time means "no specific time" and is stored on the date as 23:59:59, so
        /// deathTime becomes 23:59:59 too. A time of 14:30:00 gives that day at 14:30:00. Clearing
        /// the time resets the date to midnight. deathTime is assigned before DateOfDeath, so the
        /// DateOfDeath setter sees the new value. On null that means it finds no time and leaves
        /// the date at midnight.
        /// </summary>
        public TimeSpan? DeathTime
        {
            get
            {
                return deathTime;
            }
            set
            {
                deathTime = value;

                if (value != null)
                {
                    // if we have an actual death date
                    if (DateOfDeath != null)
                    {
                        if (value.ToString().Contains("00:00:00"))
                        {
                            DateOfDeath = new DateTime(DateOfDeath.Value.Year, DateOfDeath.Value.Month, DateOfDeath.Value.Day, 23, 59, 59);
                        }
                        else
                        {
                            DateOfDeath = new DateTime(DateOfDeath.Value.Year,
                                                                DateOfDeath.Value.Month,
                                                                DateOfDeath.Value.Day,
                                                                value.Value.Hours,
                                                                value.Value.Minutes,
                                                                value.Value.Seconds);
                        }
                        // Reads the time back from the rebuilt date, so deathTime and DateOfDeath
                        // agree. For example, a zero input leaves deathTime at 23:59:59.
                        deathTime = DateOfDeath.Value.TimeOfDay;
                    }
                }
                else if (DateOfDeath != null)
                {
                    DateOfDeath = new DateTime(DateOfDeath.Value.Year, DateOfDeath.Value.Month, DateOfDeath.Value.Day, 0, 0, 0);
                }

                RaisePropertyChanged(() => DeathTime);
                // validate so that user can correct their mistake (if they made one)
                Validate();
            }
        }

        public ICommand IcdDiagnosisSearchCommand { get; private set; }

        ObservableCollection<ReferenceData> icdDiagnosisSearchResults;
        public ObservableCollection<ReferenceData> IcdDiagnosisSearchResults
        {
            get
            {
                return icdDiagnosisSearchResults;
            }
            set
            {
                icdDiagnosisSearchResults = value;
                RaisePropertyChanged(() => IcdDiagnosisSearchResults);
            }
        }

        /// <summary>
        /// Fills IcdDiagnosisSearchResults for the ICD auto-complete. The results appear only once
        /// the query observable completes. At that point the collection is replaced with the
        /// collected page. The blank placeholder added for a page request is removed by that final
        /// Clear.
        /// </summary>
        private void OnIcdDiagnosisSearch(AutoCompleteSearchCommandArgs args)
        {
            string term = args.SearchText;

            // if a page was requested, clear out the list and add a blank item
            if (args.PageNumber >= 0)
            {
                IcdDiagnosisSearchResults.Clear();
                IcdDiagnosisSearchResults.Add(new ReferenceData());
            }

            // Fetching ICD Codes

            var icdDiagnoses = this.DataQueryService.GetReferenceData("IcdDiagnosis", term);

            // The query answers with one list of every match, so the page of ten is cut from that
            // list. Page offset is ten times the page number, so page 2 skips 20.
            var skip = args.PageNumber >= 0 ? args.PageNumber * 10 : 0;

            var temp = new List<ReferenceData>();
            icdDiagnoses.Subscribe(
                                items =>
                                {
                                    // Each list the observable emits is skipped and cut on its
                                    // own, and the pieces are collected in temp. Page 0 takes the
                                    // first ten matches; a negative page number also starts at 0.
                                    temp.AddRange(items.Skip(skip).Take(10));
                                },
                                () =>
                                {
                                    IcdDiagnosisSearchResults.Clear();
                                    IcdDiagnosisSearchResults.AddRange(temp);
                                }
                              );
        }


        public DelegateCommand ClearDeathInfoCommand { get; set; }

        /// <summary>
        /// Does nothing unless CanClearDeathInfo is set. Initialize sets it only for a registration
        /// supervisor whose patient already has a date of death.
        /// </summary>
        private void OnClearDeathInfo()
        {
            if (!CanClearDeathInfo)
                return;

            ConfirmationRequest.Raise(
                new Confirmation { Title = this.ToString(), Content = "Are you sure you would like to clear the Death Information? All Death Information will be lost." },

                // action to perform when the notification gets closed
                conf =>
                {
                    if (!conf.Confirmed)
                        return;

                    // Set on the field, so no change notification is raised for this flag.
                    isClearingDeathInfo = true;

                    // DateOfDeath is nulled before DeathTime. The DeathTime setter then finds no
                    // date and does not rebuild one at midnight.
                    DateOfDeath = null;
                    DeathTime = null;
                    UnderlyingCauseOfDeath = null;
                    DeathCertificateNo = null;
                    StateOfDeathId = null;
                    PreliminaryCauseOfDeath = null;

                    // After the fields are nulled, the default validating command is executed.
                    DefaultValidatingCommand.Execute(new object());
                }
            );
        }

        /// <summary>
        /// This text is also the title of the clear confirmation and of save error notifications.
        /// </summary>
        public override string ToString()
        {
            return "Death Information";
        }

        /// <summary>
        /// Sets IsBusy until both the profile and the state list have arrived. CombineLatest emits
        /// once each source has produced a value, giving them in source order: the state list is at
        /// index 0 and the profile at index 1.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            this.IsBusy = true;

            var results = this.DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", this.PatientId);

            var base_results = Observable.CombineLatest<object>(Ref.State, results);

            CanClearDeathInfo = ActionCatalog.CanExecute("IsRegistrationSupervisorAction");

            base_results.Subscribe(xlist =>
            {
                StateList = xlist[0] as List<ReferenceData>;
                Demographics = xlist[1] as PatientsProfile;
                // Narrows the supervisor permission further: clearing is offered only when a date
                // of death was loaded.
                if (CanClearDeathInfo)
                    CanClearDeathInfo = DateOfDeath != null;

                if (DateOfDeath.HasValue)
                {
                    // A nonzero stored time is pushed through the DeathTime setter. That setter
                    // writes the same time back onto DateOfDeath.
                    if (DateOfDeath.Value.TimeOfDay.ToString() != "00:00:00")
                    {
                        DeathTime = DateOfDeath.Value.TimeOfDay;
                    }
                    // The time is matched as text, so any stored time from 23:59:50 to 23:59:59
                    // takes this branch. Through the DeathTime setter, DateOfDeath then becomes
                    // that day at 00:00:01, not midnight, because 00:00:01 does not contain the
                    // zero-time text.
                    if (DateOfDeath.Value.TimeOfDay.ToString().Contains("23:59:5")) // for some reason deathtime comes back with seconds 55 or 56
                    {
                        // if the time is 11:59:56 PM then just set the time to 12:00:01 AM so that the dateTimePicker can assign it to appropriate textbox space.
                        DeathTime = new TimeSpan(0, 0, 1);
                    }
                }

                // Every loading assignment above happens before tracking starts.
                this.BeginDirtyTracking();
                this.IsBusy = false;
            });
        }

        /// <summary>
        /// If nothing changed, the view closes without sending anything. If validation fails, it
        /// returns and the user stays on the view. Otherwise the view model's current values are
        /// mapped into a new ChangePatientDeathInfo and sent. Only the first response is inspected.
        /// DefaultCommandCompletedObserver is completed after both success and failure.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!IsDirty)
            {
                KeepAlive = false;
                GoBack();
                return;
            }

            if (!Validate())
                return;

            IsClearingDeathInfo = false;

            ChangeMessage = new ChangePatientDeathInfo();
            Mapper.Map(this, ChangeMessage);

            MessageService.Execute(ChangeMessage).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // update the patient banner
                    PatientBanner pb = (PatientWorkspaceService.OpenPatientTiles.ContainsKey(this.PatientId)
                        ? PatientWorkspaceService.OpenPatientTiles[this.PatientId] : null);
                    if (pb != null)
                    {
                        pb.DateOfDeath = DateOfDeath;
                    }

                    // notify others that the demographics have changed
                    EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.Death));

                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                }
                else
                {
                    // The response code is used as the resource key for the error text.
                    RaiseErrorNotification(this.ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }

                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        string _MessageId;
        public string MessageId
        {
            get
            {
                return _MessageId;
            }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }

        DateTime? _DateOfDeath;
        public DateTime? DateOfDeath
        {
            get
            {
                return _DateOfDeath;
            }
            set
            {
                // A date without a time picks up the time already in deathTime. With a deathTime
                // of 14:30:00, a date at midnight becomes that day at 14:30:00. A deathTime of
                // zero gives 23:59:59, matching the DeathTime setter. A date that already carries
                // a time, or no deathTime at all, is stored as given.
                _DateOfDeath = value;
                // A date picked without a time takes the time already entered, if any.
                if (value.HasValue && value.Value.TimeOfDay == TimeSpan.Zero && deathTime.HasValue)
                    _DateOfDeath = value.Value.Date + (deathTime.Value == TimeSpan.Zero
                        ? new TimeSpan(23, 59, 59)
                        : new TimeSpan(deathTime.Value.Hours, deathTime.Value.Minutes, deathTime.Value.Seconds));
                RaisePropertyChanged(() => DateOfDeath);
                Validate();
            }
        }

        string _StateOfDeathId;
        public string StateOfDeathId
        {
            get
            {
                return _StateOfDeathId;
            }
            set
            {
                _StateOfDeathId = value;
                RaisePropertyChanged(() => StateOfDeathId);
                Validate();
            }
        }

        string _DeathCertificateNo;
        public string DeathCertificateNo
        {
            get
            {
                return _DeathCertificateNo;
            }
            set
            {
                _DeathCertificateNo = value;
                RaisePropertyChanged(() => DeathCertificateNo);
                Validate();
            }
        }

        string _UnderlyingCauseOfDeathId;
        public string UnderlyingCauseOfDeathId
        {
            get
            {
                return _UnderlyingCauseOfDeathId;
            }
            set
            {
                _UnderlyingCauseOfDeathId = value;
                RaisePropertyChanged(() => UnderlyingCauseOfDeathId);
                Validate();
            }
        }

        string _PreliminaryCauseOfDeath;
        public string PreliminaryCauseOfDeath
        {
            get
            {
                return _PreliminaryCauseOfDeath;
            }
            set
            {
                _PreliminaryCauseOfDeath = value;
                RaisePropertyChanged(() => PreliminaryCauseOfDeath);
                Validate();
            }
        }

        /// <summary>
        /// Unlike DateOfDeath, this is not nullable, so it always holds a date value.
        /// </summary>
        DateTime _PreliminaryDateOfDeath;
        public DateTime PreliminaryDateOfDeath
        {
            get
            {
                return _PreliminaryDateOfDeath;
            }
            set
            {
                _PreliminaryDateOfDeath = value;
                RaisePropertyChanged(() => PreliminaryDateOfDeath);
                Validate();
            }
        }

        private ChangePatientDeathInfo ChangeMessage { get; set; }
    }
}
