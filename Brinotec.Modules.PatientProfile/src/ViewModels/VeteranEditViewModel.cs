/*
 * Edits a patient's veteran information in the patient workspace. Initialize loads the Vietnam
 * service and branch reference lists together with the patient profile. It then maps the profile's
 * Veteran part onto the bindable properties and starts dirty tracking. Every property setter
 * raises its change notice and then validates. Saving maps the properties onto a new
 * ChangePatientVeteranInformation message and sends it; on success it publishes a VeteranInfo
 * profile change and resets the workspace. An unchanged form just closes without sending anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using AutoMapper;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Edits the patient's veteran information. The selected Vietnam service and branch are held
    /// as ids, which the map from VeteranInformation fills from the objects' Id.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class VeteranEditViewModel : PatientWorkspaceEditViewModel
    {
        /// <summary>
        /// Reference entries the view offers for the Vietnam service choice;
        /// VietnamServiceIndicatedId holds the chosen entry's id.
        /// </summary>
        private List<ReferenceData> vietnamServiceIndicatedList;
        /// <summary>
        /// Reference entries for the branch of service; ServiceBranchId holds the chosen entry's
        /// id.
        /// </summary>
        private List<ReferenceData> branchOfServiceList;

        /// <summary>
        /// The date range is computed once, from the day the view model is constructed, and does
        /// not move if the view stays open past midnight.
        /// </summary>
        public VeteranEditViewModel()
        {
            Validator = new VeteranEditViewModelValidator();
            // Service and card dates are limited to the last 150 years up to today.
            MinDateValue = DateTime.Today.AddYears(-150);
            MaxDateValue = DateTime.Today;
        }

        /// <summary>
        /// Replaced by a new instance on each save that passes validation, then filled from this
        /// view model by the mapper.
        /// </summary>
        public ChangePatientVeteranInformation ChangeMessage { get; set; }

        /// <summary>
        /// Write-only; copies the profile's veteran information onto this view model. A null
        /// profile or veteran part leaves the fields as they are.
        /// </summary>
        public PatientsProfile Demographics
        {
            set
            {
                if (value != null && value.Veteran != null)
                {
                    // The mapper writes through the public setters, so each mapped field raises
                    // its change notice and runs Validate.
                    Mapper.Map(value.Veteran, this);
                }
            }
        }

        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

        public List<ReferenceData> VietnamServiceIndicatedList
        {
            get { return vietnamServiceIndicatedList; }
            set
            {
                vietnamServiceIndicatedList = value;
                RaisePropertyChanged(() => VietnamServiceIndicatedList);
            }
        }

        public List<ReferenceData> BranchOfServiceList
        {
            get { return branchOfServiceList; }
            set
            {
                branchOfServiceList = value;
                RaisePropertyChanged(() => BranchOfServiceList);
            }
        }

        public override string ToString()
        {
            return "Veteran";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // IsBusy stays set until all three sources below have produced a value.
            IsBusy = true;

            var profile = DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId, false, 5);

            // The lists are set before the profile so the mapped ids find their entries; dirty
            // tracking starts after this first load.
            Observable.CombineLatest<object>(Ref.VietnamServiceIndicated, Ref.BranchOfService, profile).Subscribe(xlist =>
            {
                // CombineLatest runs this handler once all three sources have a value, and again
                // whenever any of them yields another. An item of another type becomes null
                // through the as casts.
                VietnamServiceIndicatedList = xlist[0] as List<ReferenceData>;
                BranchOfServiceList = xlist[1] as List<ReferenceData>;
                Demographics = xlist[2] as PatientsProfile;
                IsBusy = false;
                // Tracking starts only after the mapping, so the values loaded from the profile do
                // not count as edits.
                BeginDirtyTracking();
            });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With nothing changed, the edit view is closed and the workspace reset without
            // validating or sending a message.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            // A failed validation keeps the view open with its errors and sends nothing.
            if (!Validate()) return;

            ChangeMessage = new ChangePatientVeteranInformation();
            // Copies the edited properties onto the message through the mapper.
            Mapper.Map(this, ChangeMessage);
            MessageService.Execute(new IMessage[] { ChangeMessage }).Subscribe(res =>
            {
                // The message is sent alone, so the first response is its result.
                if (res[0].ResponseType == ResponseType.Success)
                {
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.VeteranInfo));
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    // The response code is used as the resource key, so the user sees its text
                    // from PatientProfileErrorStrings, and the view stays open for another try.
                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                // Signals completion whether the save succeeded or failed.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        private string _MessageId;
        /// <summary>
        /// Like every editable property below, the setter stores the value, raises its change
        /// notice and then calls Validate, so errors update with each change.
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

        private bool? _IsVeteran;
        /// <summary>
        /// Nullable, so null is kept apart from a false answer; ValidVaCard works the same way.
        /// </summary>
        public bool? IsVeteran
        {
            get { return _IsVeteran; }
            set
            {
                _IsVeteran = value;
                RaisePropertyChanged(() => IsVeteran);
                Validate();
            }
        }

        private string _ClaimNumber;
        public string ClaimNumber
        {
            get { return _ClaimNumber; }
            set
            {
                _ClaimNumber = value;
                RaisePropertyChanged(() => ClaimNumber);
                Validate();
            }
        }

        private bool _ServiceConnected;
        public bool ServiceConnected
        {
            get { return _ServiceConnected; }
            set
            {
                _ServiceConnected = value;
                RaisePropertyChanged(() => ServiceConnected);
                Validate();
            }
        }

        private string _VietnamServiceIndicatedId;
        /// <summary>
        /// Holds the Id of an entry of VietnamServiceIndicatedList rather than the entry itself;
        /// ServiceBranchId does the same for BranchOfServiceList.
        /// </summary>
        public string VietnamServiceIndicatedId
        {
            get { return _VietnamServiceIndicatedId; }
            set
            {
                _VietnamServiceIndicatedId = value;
                RaisePropertyChanged(() => VietnamServiceIndicatedId);
                Validate();
            }
        }

        private string _ServiceBranchId;
        public string ServiceBranchId
        {
            get { return _ServiceBranchId; }
            set
            {
                _ServiceBranchId = value;
                RaisePropertyChanged(() => ServiceBranchId);
                Validate();
            }
        }

        private DateTime? _ServiceEntryDate;
        public DateTime? ServiceEntryDate
        {
            get { return _ServiceEntryDate; }
            set
            {
                _ServiceEntryDate = value;
                RaisePropertyChanged(() => ServiceEntryDate);
                Validate();
            }
        }

        private DateTime? _ServiceSeparationDate;
        public DateTime? ServiceSeparationDate
        {
            get { return _ServiceSeparationDate; }
            set
            {
                _ServiceSeparationDate = value;
                RaisePropertyChanged(() => ServiceSeparationDate);
                Validate();
            }
        }

        private string _DescriptionOfVaDisability;
        public string DescriptionOfVaDisability
        {
            get { return _DescriptionOfVaDisability; }
            set
            {
                _DescriptionOfVaDisability = value;
                RaisePropertyChanged(() => DescriptionOfVaDisability);
                Validate();
            }
        }

        private bool? _ValidVaCard;
        public bool? ValidVaCard
        {
            get { return _ValidVaCard; }
            set
            {
                _ValidVaCard = value;
                RaisePropertyChanged(() => ValidVaCard);
                Validate();
            }
        }

        private DateTime? _DateVaCardCopyObtained;
        public DateTime? DateVaCardCopyObtained
        {
            get { return _DateVaCardCopyObtained; }
            set
            {
                _DateVaCardCopyObtained = value;
                RaisePropertyChanged(() => DateVaCardCopyObtained);
                Validate();
            }
        }
    }
}
