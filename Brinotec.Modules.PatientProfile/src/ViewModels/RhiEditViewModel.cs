/*
 * Edits the restricted health information (RHI) record of one patient in the patient workspace.
 * Initialize loads the RHI status reference list and the patient's profile together. The profile's
 * RHI data is copied into the bindable properties through the Demographics setter, and dirty
 * tracking starts only after loading completes. On the default command, unchanged data just closes
 * the workspace. Changed, valid data is mapped into a ChangeRestrictedHealthInformation message
 * and sent; success publishes a profile-changed event and resets the workspace, and failure shows
 * an error notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using FluentValidation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;
using AutoMapper;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// NonShared creation policy gives every MEF import its own instance, so the edit state is
    /// never shared between workspaces.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class RhiEditViewModel : PatientWorkspaceEditViewModel
    {
        private List<ReferenceData> rhiStatusList;

        /// <summary>
        /// Stays null until a dirty, valid save builds a fresh message in ExecuteDefaultCommand.
        /// </summary>
        public ChangeRestrictedHealthInformation ChangeMessage { get; set; }

        public RhiEditViewModel()
        {
            // Validator is assigned before the property assignments below, because each of those
            // setters calls Validate().
            Validator = new RhiEditViewModelValidator();
            // The allowed date range runs from 150 years before the day of construction up to that
            // day.
            MinDateValue = DateTime.Today.AddYears(-150);
            MaxDateValue = DateTime.Today;
            ApprovedDate = DateTime.Today;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // IsBusy stays true until the combined load completes.
            IsBusy = true;

            var listData = Ref.RhiStatus;
            var demoData = DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId,
                                                                         false, 5);
            // CombineLatest emits a two-item list once both sources have produced a value, and
            // again whenever either emits. Index 0 holds the status list and index 1 holds the
            // profile, matching the argument order.
            Observable
                .CombineLatest<object>(listData, demoData)
                .Subscribe(xlist =>
                    {
                        // The "as" casts yield null for an unexpected type. The Demographics
                        // setter ignores a null profile.
                        RhiStatusList = xlist[0] as List<ReferenceData>;
                        Demographics = xlist[1] as PatientsProfile;
                    },
                    () =>
                    {
                        // Dirty tracking starts only after loading, so the values copied from the
                        // profile are not counted as user edits.
                        BeginDirtyTracking();
                        IsBusy = false;
                    });
        }

        public PatientsProfile Demographics
        {
            set
            {
                if (value == null)
                    return;

                // AutoMapper copies the RHI fields onto this view model before the status check,
                // so they are applied even when no status is present.
                Mapper.Map(value.RHI, this);
                if (value.RHI == null || value.RHI.Status == null)
                    return;

                // Each status code moves its own date and official into the shared ApprovedDate
                // and ApprovingOfficial fields. For example, code "R" with a RevokedDate shows
                // that revoked date. A missing date keeps the earlier value, such as today's date
                // from the constructor. Unlisted codes leave StatusId as mapped.
                switch (value.RHI.Status.Code)
                {
                    case "A":
                        StatusId = value.RHI.Status.Id;
                        if (value.RHI.ApprovedDate.HasValue) ApprovedDate = value.RHI.ApprovedDate.Value;
                        if (!String.IsNullOrEmpty(value.RHI.ApprovingOfficial)) ApprovingOfficial = value.RHI.ApprovingOfficial;
                        break;

                    case "N":
                        StatusId = value.RHI.Status.Id;
                        if (value.RHI.NotApprovedDate.HasValue) ApprovedDate = value.RHI.NotApprovedDate.Value;
                        if (!String.IsNullOrEmpty(value.RHI.NotApprovedOfficial)) ApprovingOfficial = value.RHI.NotApprovedOfficial;
                        break;

                    case "P":
                        StatusId = value.RHI.Status.Id;
                        if (value.RHI.PendingDate.HasValue) ApprovedDate = value.RHI.PendingDate.Value;
                        // Unlike the other cases, this overwrites ApprovingOfficial even with
                        // null. It uses PendingEnteredupdatedBy's name, falls back to
                        // EieEnteredupdatedBy's name, and otherwise uses null.
                        ApprovingOfficial = value.RHI.PendingEnteredupdatedBy != null
                                                ? value.RHI.PendingEnteredupdatedBy.Name
                                                : (value.RHI.EieEnteredupdatedBy != null
                                                       ? value.RHI.EieEnteredupdatedBy.Name
                                                       : null);
                        break;

                    case "R":
                        StatusId = value.RHI.Status.Id;
                        if (value.RHI.RevokedDate.HasValue) ApprovedDate = value.RHI.RevokedDate.Value;
                        if (!String.IsNullOrEmpty(value.RHI.RevokedOfficial)) ApprovingOfficial = value.RHI.RevokedOfficial;
                        break;

                    case "E":
                        StatusId = value.RHI.Status.Id;
                        if (value.RHI.EieEnteredupdatedDate.HasValue) ApprovedDate = value.RHI.EieEnteredupdatedDate.Value;
                        if (value.RHI.EieEnteredupdatedBy != null) ApprovingOfficial = value.RHI.EieEnteredupdatedBy.Name;
                        break;
                }
            }
        }

        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

        /// <summary>
        /// The setter raises change notification but, unlike the editable fields, does not
        /// re-validate.
        /// </summary>
        public List<ReferenceData> RhiStatusList
        {
            get
            {
                return rhiStatusList;
            }
            set
            {
                rhiStatusList = value;
                RaisePropertyChanged(() => RhiStatusList);
            }
        }

        /// <summary>
        /// When the data is dirty but fails validation, the method returns without sending anything
        /// or closing the workspace.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (IsDirty)
            {
                if (Validate())
                {
                    ChangeMessage = new ChangeRestrictedHealthInformation();
                    // EnteredById is set to the current user before mapping so the outgoing
                    // message carries it.
                    EnteredById = AppContext.CurrentUser.Id;
                    Mapper.Map(this, ChangeMessage);

                   MessageService
                       .Execute(new IMessage[] { ChangeMessage })
                       .Subscribe(res =>
                       {
                           // Only one message is sent, so only the first response is inspected.
                           if (res[0].ResponseType == ResponseType.Success)
                           {
                               // The event is published before the workspace is reset.
                               EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.RHI));
                               KeepAlive = false;
                               PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                           }
                           else
                           {
                               // The error text is looked up in the module's error resources by
                               // response code. ToString() supplies "RHI" as the source.
                               this.RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                           }
                           // Completion is signalled after either outcome.
                           DefaultCommandCompletedObserver.OnCompleted();
                       });
                }
            }
            else
            {
                // With no edits, the workspace closes without sending a message.
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
            }
        }

        public override string ToString()
        {
            return "RHI";
        }

        /// <summary>
        /// Each property below stores its value, raises change notification and re-runs Validate().
        /// Errors therefore refresh on every assignment, including those made by Mapper.Map and the
        /// Demographics setter.
        /// </summary>
        private string _MessageId;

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

        private string _StatusId;

        public string StatusId
        {
            get
            {
                return _StatusId;
            }

            set
            {
                _StatusId = value;
                RaisePropertyChanged(() => StatusId);
                Validate();
            }
        }

        private string _EnteredById;

        public string EnteredById
        {
            get
            {
                return _EnteredById;
            }

            set
            {
                _EnteredById = value;
                RaisePropertyChanged(() => EnteredById);
                Validate();
            }
        }

        private string _Rhi;

        public string Rhi
        {
            get
            {
                return _Rhi;
            }

            set
            {
                _Rhi = value;
                RaisePropertyChanged(() => Rhi);
                Validate();
            }
        }

        private DateTime _ApprovedDate;

        /// <summary>
        /// Holds whichever date the current status supplies, not only approval dates.
        /// </summary>
        public DateTime ApprovedDate
        {
            get
            {
                return _ApprovedDate;
            }

            set
            {
                _ApprovedDate = value;
                RaisePropertyChanged(() => ApprovedDate);
                Validate();
            }
        }

        private string _ApprovingOfficial;

        /// <summary>
        /// Holds the official or user name that matches the current status.
        /// </summary>
        public string ApprovingOfficial
        {
            get
            {
                return _ApprovingOfficial;
            }

            set
            {
                _ApprovingOfficial = value;
                RaisePropertyChanged(() => ApprovingOfficial);
                Validate();
            }
        }
    }
}
