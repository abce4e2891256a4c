/*
 * Drives a discharge popup for an inpatient admission. Initialize loads the discharge-status and
 * facility-movement-type lookups together and starts dirty tracking once both finish. Saving
 * validates the form and maps the view model onto a DischargePatient message. For an observation
 * admission, it first asks the data service whether the chosen movement type is a readmit, and may
 * ask the user before sending. ExecuteMessage sends the message, publishes status and banner
 * events on success or shows the error code, and then closes the popup. Picking a Transfer Out
 * movement type shows the transfer facility box, which a paged autocomplete search fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Validators;
using AutoMapper;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for each import, so each discharge popup keeps its
    /// own lookups, selections and dirty state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DischargePatientViewModel : AdtInpatientEditViewModelBase
    {
        /// <summary>
        /// Raised only from the save path to ask whether an observation patient will be readmitted;
        /// the callback receives the user's answer in Confirmed.
        /// </summary>
        public InteractionRequest<Confirmation> YesNoConfirmationRequest { get; set; }

        #region Constructor...

        /// <summary>
        /// TransferFacilities is created here so the search command can Clear and Add on it without
        /// a null check.
        /// </summary>
        public DischargePatientViewModel()
        {
            Title = "Discharge Patient";
            Validator = new DischargePatientViewModelValidator();
            TransferFacilities = new ObservableCollection<TransferFacility>();
            TransferFacilitySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteTransferFacilitySearchCommand);
            YesNoConfirmationRequest = new InteractionRequest<Confirmation>();

        }

        #endregion

        #region Initialize...

        /// <summary>
        /// IsBusy stays true until both lookup streams complete.
        /// </summary>
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            IsBusy = true;

            // Discharge Statuses
            var dischargeStatutes = DataQueryService.GetDataItems<DischargeStatus>("DischargeStatus", (string)null).Buffered(500);

            // Facility Movement Type
            var facilityMovementTypes = DataQueryService.GetDataItems<FacilityMovementType>("FacilityMovementType", "3")
                .Where(x => x.GarralinCode != null)
                .Buffered(500);

            // CombineLatest emits only after each source has produced a value. xlist[0] and
            // xlist[1] follow the argument order, so index 0 is statuses and index 1 is movement
            // types. The as casts give null if an item is not a List of that type.
            Observable.CombineLatest<object>(dischargeStatutes, facilityMovementTypes).Subscribe(
                xlist =>
                {
                    DischargeStatuses = xlist[0] as List<DischargeStatus>;
                    FacilityMovementTypes = xlist[1] as List<FacilityMovementType>;

                },
                () =>
                {
                    IsBusy = false;
                    // Dirty tracking starts only after both lists are assigned in the completion
                    // callback.
                    BeginDirtyTracking();
                });
        }


        #endregion

        #region ExecuteDefaultCommand...
        /// <summary>
        /// Save Command Handler...
        /// </summary>
        /// <param name="obj"></param>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // Validation runs before the dirty check; an invalid or unchanged form returns without
            // setting IsBusy or sending anything.
            if (!Validate()) { return; }
            if (!IsDirty) { return; }

            IsBusy = true;

            var message = new DischargePatient();
            // The configured mapping copies this view model's values into the message, including
            // the current IsReAdmit.
            Mapper.Map(this, message);
            // Only admissions whose current treating specialty is marked observation go through
            // the readmit check; all others send at once with isReadmit false.
            if (InpatientAdmission.CurrentFacilityTreatingSpecialty != null && InpatientAdmission.CurrentFacilityTreatingSpecialty.IsObservation)
            {
                // The lookup key is the selected movement type's ID as a string, and the reply
                // arrives asynchronously.
                DataQueryService.GetDataItem<object>("IsReadmit", SelectedFacilityMovementType.ID.ToString(), refresh: true)
                    .Subscribe(x =>
                    {
                        // The reply is compared as text; only "1" leads to the prompt, and any
                        // other value sends the message unchanged.
                        if (x.ToString() == "1")
                        {
                            YesNoConfirmationRequest.Raise(new Confirmation { Content = "Will this patient be readmitted immediately?", Title = "Readmit Patient" },
                            c =>
                            {
                                // Confirming forces IsReAdmit to true. Declining leaves the mapped
                                // value, so a message mapped with IsReAdmit true still goes out as
                                // true.
                                if (c.Confirmed)
                                {
                                    message.IsReAdmit = true;
                                }

                                ExecuteMessage(message, message.IsReAdmit);
                            });
                        }
                        else
                        {
                            ExecuteMessage(message, false);
                        }
                    });
                // The observation path sends from its own callbacks, so returning here stops the
                // send below from firing a second time.
                return;
            }
            ExecuteMessage(message, false);
        }

        private void ExecuteMessage(IMessage message, bool isReadmit = false)
        {
            // Only the first entry of the response list is examined, for both the success check
            // and the error code.
            MessageService.Execute(message).Subscribe(resp =>
            {
                if (resp[0].ResponseType == ResponseType.Success)
                {
                    // Hooking into the InpatientStatus Changed Event...
                    if (InpatientAdmission != null)
                    {
                        // The payload marks the patient as no longer inpatient. A missing bed or
                        // ward becomes 0 and a missing patient becomes null.
                        var eventPayload = new InpatientStatusChanged
                        {
                            PatientId = Patient != null ? Patient.ID : null,
                            AdmissionId = InpatientAdmission.ID,
                            RoomBedId = InpatientAdmission.CurrentRoomBed != null ? InpatientAdmission.CurrentRoomBed.ID : 0,
                            WardLocationId = InpatientAdmission.CurrentWardLocation != null ? InpatientAdmission.CurrentWardLocation.ID : 0,
                            IsInpatient = false
                        };

                        // Send PatientProfileChangedEvent to update the patient banner...
                        if (SelectedFacilityMovementType != null &&
                            SelectedFacilityMovementType.MovementType != null &&
                            SelectedFacilityMovementType.MovementType.ID == (long)MovementTypeFilter.Death)
                        {
                            // Looks up the open banner tile for this patient; it is null when no
                            // tile is open for that ID.
                            var patientBanner = PatientWorkspaceService.OpenPatientTiles.ContainsKey(InpatientAdmission.Patient.ID) ?
                                 PatientWorkspaceService.OpenPatientTiles[InpatientAdmission.Patient.ID] :
                                 null;

                            if (patientBanner != null)
                            {
                                // The tile's date of death is set to the discharge time before the
                                // profile event is published.
                                patientBanner.DateOfDeath = DischargeDateTime;
                            }

                            // Published for a Death movement whether or not a banner tile was
                            // open.
                            EventAggregator.Publish(new PatientProfileChangedEvent(InpatientAdmission.Patient.ID, ProfileData.PatientBanner));
                        }

                        // The status change is published for every successful discharge, death or
                        // not.
                        EventAggregator.Publish(eventPayload);
                    }
                }
                else
                {
                    var msgResponse = resp[0].ResponseCode;
                    WorkspaceService.ShowError(ToString(), msgResponse);
                }

                // The popup is closed through the UI dispatcher after a success or a failure
                // alike.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    PopupUseCaseService.CloseChildUseCase(this);
                });
                // Completion is signalled to the default-command observer for every response,
                // including failures.
                DefaultCommandCompletedObserver.OnCompleted();

            }, () =>
            {
                // IsBusy is cleared only when the response stream completes, not in the
                // per-response handler.
                IsBusy = false;
            });
        }

        #endregion

        #region List Properties...

        private List<DischargeStatus> dischargeStatuses;
        public List<DischargeStatus> DischargeStatuses
        {
            get { return dischargeStatuses; }
            set
            {
                dischargeStatuses = value;
                RaisePropertyChanged(() => DischargeStatuses);
            }
        }


        private List<FacilityMovementType> facilityMovementTypes;

        public List<FacilityMovementType> FacilityMovementTypes
        {
            get { return facilityMovementTypes; }
            set
            {
                facilityMovementTypes = value;
                RaisePropertyChanged(() => FacilityMovementTypes);
            }
        }

        private FacilityMovementType selectedFacilityMovementType;
        public FacilityMovementType SelectedFacilityMovementType
        {
            get { return selectedFacilityMovementType; }
            set
            {
                // Setting ShowTransferTextBox below also re-runs Validate, so changing the
                // movement type re-validates the form.
                selectedFacilityMovementType = value;
                RaisePropertyChanged(() => SelectedFacilityMovementType);

                // Show transfer textbox for movement type of Transfer Out
                if (value != null && value.MovementType != null && value.MovementType.ID == (long) MovementTypeFilter.TransferOut)
                {
                    ShowTransferTextBox = true;
                }
                else
                {
                    ShowTransferTextBox = false;
                }
            }
        }

        private ObservableCollection<TransferFacility> transferFacilities;

        public ObservableCollection<TransferFacility> TransferFacilities
        {
            get { return transferFacilities; }
            set
            {
                transferFacilities = value;
                RaisePropertyChanged(() => TransferFacilities);
            }
        }

        private TransferFacility selectedTransferFacility;
        public TransferFacility SelectedTransferFacility
        {
            get { return selectedTransferFacility; }
            set
            {
                selectedTransferFacility = value;
                RaisePropertyChanged(() => SelectedTransferFacility);
                // Re-validates whenever the picked facility changes.
                Validate();
            }
        }

        private bool showTransferTextBox;

        public bool ShowTransferTextBox
        {
            get { return showTransferTextBox; }
            set
            {
                showTransferTextBox = value;
                RaisePropertyChanged(() => ShowTransferTextBox);
                Validate();
            }
        }
        
        #endregion

        #region TransferFacilitySearchCommand...
        public ICommand TransferFacilitySearchCommand { get; set; }
        /// <summary>
        /// A page number of 0 or less resets the list to one blank TransferFacility until results
        /// arrive. A page of -1 skips nothing, and page n skips n*10. For example, page 2 skips 20
        /// active matches and takes the next 10. Inactivated facilities are filtered out before
        /// paging, so pages count only active ones.
        /// </summary>
        private void ExecuteTransferFacilitySearchCommand(AutoCompleteSearchCommandArgs commandArgs)
        {
            var pageNumber = commandArgs.PageNumber;
            var searchText = commandArgs.SearchText;
            if (pageNumber <= 0)
            {
                TransferFacilities.Clear();
                TransferFacilities.Add(new TransferFacility());
            }
            var temp = new List<TransferFacility>();
            var q = DataQueryService.GetDataItems<TransferFacility>("TransferFacility", "Search", searchText)
                .Where(x => x.InactivationDate == null);

            if (pageNumber != -1)
            {
                q = q.Skip(pageNumber * 10);
            }
            q = q.Take(10);

            // Results are gathered in temp and swapped in on completion, replacing the list, so
            // pages never accumulate and the blank placeholder disappears.
            q.Subscribe(p => temp.Add(p), () =>
            {
                TransferFacilities.Clear();
                TransferFacilities.AddRange(temp);
            });
        }

        #endregion


        #region INotifyPropertyChanged Model...

        /// <summary>
        /// Each form field below raises change notification and re-runs Validate from its setter,
        /// so validation errors follow every edit.
        /// </summary>
        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }

        public long AdmissionId
        {
            get { return _AdmissionId; }
            set
            {
                _AdmissionId = value;
                RaisePropertyChanged(() => AdmissionId);
                Validate();
            }
        }

        public string WardLocationId
        {
            get { return _WardLocationId; }
            set
            {
                _WardLocationId = value;
                RaisePropertyChanged(() => WardLocationId);
                Validate();
            }
        }

        public DateTime DischargeDateTime
        {
            get { return _DischargeDateTime; }
            set
            {
                _DischargeDateTime = value;
                RaisePropertyChanged(() => DischargeDateTime);
                Validate();
            }
        }

        public long DischargeStatusId
        {
            get { return _DischargeStatusId; }
            set
            {
                _DischargeStatusId = value;
                RaisePropertyChanged(() => DischargeStatusId);
                Validate();
            }
        }

        public string FacilityMovementTypeId
        {
            get { return _FacilityMovementTypeId; }
            set
            {
                _FacilityMovementTypeId = value;
                RaisePropertyChanged(() => FacilityMovementTypeId);
                Validate();
            }
        }

        public long TransferFacilityId
        {
            get { return _TransferFacilityId; }
            set
            {
                _TransferFacilityId = value;
                RaisePropertyChanged(() => TransferFacilityId);
                Validate();
            }
        }

        /// <summary>
        /// On an observation discharge, the value mapped from here can be overridden to true on the
        /// message by the readmit prompt.
        /// </summary>
        public bool IsReAdmit
        {
            get { return _IsReAdmit; }
            set
            {
                _IsReAdmit = value;
                RaisePropertyChanged(() => IsReAdmit);
                Validate();
            }
        }

        /// <summary>
        /// Backing fields for the form properties above.
        /// </summary>
        private string _MessageId;
        private long _AdmissionId;
        private string _WardLocationId;
        private DateTime _DischargeDateTime;
        private long _DischargeStatusId;
        private string _FacilityMovementTypeId;
        private long _TransferFacilityId;
        private bool _IsReAdmit;

        #endregion


    }
}
