/*
 * Edits the notice of privacy practices record: whether the patient received it, whether the
 * acknowledgement was signed, the received date, a reason and the PrivacyAct date. Initialize maps
 * the profile's notice onto the properties and begins dirty tracking when the query completes.
 * Every property set notifies and revalidates. The default command closes without sending when
 * nothing changed. Otherwise it validates, sends a ChangeNoticeOfPrivacyPractices message built
 * from the properties, and on success announces a NoticeOfPrivacyPractices profile change and
 * closes the workspace.
 */
using System;
using System.ComponentModel.Composition;
using AutoMapper;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Edits whether the patient received and acknowledged the notice of privacy practices.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class NppEditViewModel : PatientWorkspaceEditViewModel
    {
        private string _MessageId;
        private bool _ReceivedByPatient;
        private bool _AcknowledgementSigned;
        private DateTime? _ReceivedDate;
        private string _Reason;
        private DateTime? _PrivacyAct;

        public NppEditViewModel()
        {
            Validator = new NppEditViewModelValidator();
            // The allowed range runs from 150 years before today up to today and is fixed at
            // construction, so an editor left open past midnight keeps the earlier day as its
            // latest date.
            MinDateValue = DateTime.Today.AddYears(-150);
            MaxDateValue = DateTime.Today;
        }

        /// <summary>
        /// Replaced on each save that passes the dirty and validation checks.
        /// </summary>
        public ChangeNoticeOfPrivacyPractices ChangeMessage { get; set; }

        /// <summary>
        /// Write-only; copies the profile's notice of privacy practices onto this view model. A
        /// null profile or notice leaves the fields as they are.
        /// </summary>
        public PatientsProfile Demographics
        {
            set
            {
                // Both checks are needed: a profile with no notice leaves every field at its
                // default, false or null.
                if (value != null && value.NoticeOfPrivacyPractices != null)
                {
                    Mapper.Map(value.NoticeOfPrivacyPractices, this);
                }
            }
        }

        /// <summary>
        /// These are plain properties without change notification, so a later change would not
        /// reach bindings.
        /// </summary>
        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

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

        /// <summary>
        /// Like every property here, it stores the value, notifies and then runs Validate, so the
        /// validation state follows each change, including mapped ones.
        /// </summary>
        public bool ReceivedByPatient
        {
            get { return _ReceivedByPatient; }
            set
            {
                _ReceivedByPatient = value;
                RaisePropertyChanged(() => ReceivedByPatient);
                Validate();
            }
        }

        public bool AcknowledgementSigned
        {
            get { return _AcknowledgementSigned; }
            set
            {
                _AcknowledgementSigned = value;
                RaisePropertyChanged(() => AcknowledgementSigned);
                Validate();
            }
        }

        public DateTime? ReceivedDate
        {
            get { return _ReceivedDate; }
            set
            {
                _ReceivedDate = value;
                RaisePropertyChanged(() => ReceivedDate);
                Validate();
            }
        }

        public string Reason
        {
            get { return _Reason; }
            set
            {
                _Reason = value;
                RaisePropertyChanged(() => Reason);
                Validate();
            }
        }

        public DateTime? PrivacyAct
        {
            get { return _PrivacyAct; }
            set
            {
                _PrivacyAct = value;
                RaisePropertyChanged(() => PrivacyAct);
                Validate();
            }
        }

        public override string ToString()
        {
            return "Notice of Privacy Practices";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            // The false argument leaves the cache refresh off, so a cached profile may be used,
            // unlike the notes editor, which always refreshes.
            DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId, false, 5)
                .Subscribe(x => Demographics = x,
                           () =>
                           {
                               // Loaded values do not count as user edits.
                               BeginDirtyTracking();
                               IsBusy = false;
                           });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits the screen closes without sending anything.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            if (!Validate()) return;

            ChangeMessage = new ChangeNoticeOfPrivacyPractices();
            Mapper.Map(this, ChangeMessage);
            // Sent as a one-element array, so res[0] is the reply to this message.
            MessageService.Execute(new IMessage[] { ChangeMessage }).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // FamilyViewModel reloads only on Family and NextOfKin changes, so this event
                    // does not reload the family section.
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.NoticeOfPrivacyPractices));
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    // The ResponseCode is the key into the error resources, and the editor stays
                    // open with the user's values.
                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }
    }
}
