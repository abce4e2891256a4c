/*
 * Edits the health record number the patient holds for the current division. On navigation it
 * loads the record-disposition reference list and the patient profile together, then copies the
 * entry whose facility id matches the current division into its properties. Dirty tracking starts
 * only once loading completes. On save it either closes the workspace when nothing changed, or it
 * validates, maps the view model onto a RecordHealthRecordNumber message and sends it. A lone
 * success response publishes a profile-changed event and resets the workspace; otherwise an error
 * is shown and the number is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using AutoMapper;
using FluentValidation;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;

using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class ChangeHrnViewModel : PatientWorkspaceEditViewModel
    {
        public ChangeHrnViewModel()
        {
            // Used by Validate(), which the RecordNumber and RecordDispositionId setters call on
            // every assignment.
            Validator = new ChangeHrnViewModelValidator();
            // Keeps the list non-null from construction until Initialize replaces it with the
            // loaded reference data.
            RecordDispositionList = new List<ReferenceData>();
        }

        public List<ReferenceData> RecordDispositionList
        {
            get { return recordDispositionList; }
            set
            {
                recordDispositionList = value;
                RaisePropertyChanged(() => RecordDispositionList);
            }
        }

        /// <summary>
        /// Built anew on each save attempt that passes validation, then filled by Mapper.Map from
        /// this view model's properties.
        /// </summary>
        public RecordHealthRecordNumber ChangeMessage { get; set; }

        private string recordNumber;
        public string RecordNumber
        {
            get { return recordNumber; }
            set
            {
                recordNumber = value;
                RaisePropertyChanged(() => RecordNumber);
                // Every assignment re-runs validation, including the assignments made while
                // loading in Initialize.
                Validate();
            }
        }
        
        private string recordDispositionId;
        public string RecordDispositionId
        {
            get { return recordDispositionId; }
            set
            {
                recordDispositionId = value;
                RaisePropertyChanged(() => RecordDispositionId);
                Validate();
            }
        }

        private string facility;
        public string Facility
        {
            get { return facility; }
            set
            {
                facility = value;
                RaisePropertyChanged(() => Facility);
            }
        }

        private List<ReferenceData> recordDispositionList;

        /// <summary>
        /// Plain auto-property: setting it raises no change notification and triggers no
        /// validation.
        /// </summary>
        public DateTime? DateInactivatedDeleted { get; set; }

        /// <summary>
        /// Supplies the title passed to RaiseErrorNotification when a save fails.
        /// </summary>
        public override string ToString()
        {
            return "Health Record Number";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Cleared only in the completion callback below, so it stays set until both loading
            // sources have completed.
            IsBusy = true;

            var profileObservable = DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId, false,
                    5);
            Facility = AppContext.CurrentDivision.Name;

            // CombineLatest emits only after both sources have produced a value, passing them as a
            // list in source order: index 0 is the disposition list and index 1 is the profile.
            Observable
                .CombineLatest<object>(Ref.PatientRecordDisposition, profileObservable)
                .Subscribe(xlist =>
                {
                    RecordDispositionList = (List<ReferenceData>)xlist[0];

                    // Facility ids are compared as strings, so the division ID is converted first;
                    // for example, ID 12 matches only a Facility.Id of "12".
                    var myHrn = (xlist[1] as PatientsProfile).HealthRecordNumbers
                        .FirstOrDefault(h => h.Facility.Id.Equals(AppContext.CurrentDivision.ID.ToString()));
                    
                    // Without an entry for this division the edit fields keep their current
                    // values, which are null on first load.
                    if (myHrn == null)
                    {
                        return;
                    }
                    
                    RecordNumber = myHrn.RecordNumber;
                    RecordDispositionId = myHrn.RecordDisposition == null ? null : myHrn.RecordDisposition.Id;
                    DateInactivatedDeleted = myHrn.DateInactivatedDeleted;
                },
                () =>
                {
                    IsBusy = false;
                    // Begun here, after the loaded values have been assigned in the handler above.
                    BeginDirtyTracking();
                });

        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing was edited, so the workspace is closed without sending any message.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
            }
            else
            {
                // A validation failure returns without signalling DefaultCommandCompletedObserver.
                if (!Validate())
                {
                    return;
                }


                ChangeMessage = new RecordHealthRecordNumber();
                Mapper.Map(this, ChangeMessage);
                MessageService.Execute(ChangeMessage)
                    .Subscribe((List<Common.Messages.MessageResponse> res) => // This code block is run after execution of the message.
                    {
                        // Success needs exactly one response, and it must be of the success type;
                        // two success responses fall to the error branch, which reads only res[0].
                        if (res.Count == 1 && res.FirstOrDefault().ResponseType == Common.Messages.ResponseType._ResponseSuccess)
                        {
                            KeepAlive = false;
                            EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.HealthRecordNumber));
                            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                        }
                        else
                        {
                            RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                            // Clearing the number also re-runs validation through the setter.
                            this.RecordNumber = string.Empty;
                        }
                    }, ()=> DefaultCommandCompletedObserver.OnCompleted());
            }
        }


    }
}
