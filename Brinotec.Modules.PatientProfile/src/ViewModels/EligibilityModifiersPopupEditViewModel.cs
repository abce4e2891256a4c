/*
 * Backs a popup for adding or changing an eligibility modifier, which has a description and a type
 * chosen from a fixed list. Existing data can arrive through the write-only EligibilityModifiers
 * setter, which AutoMapper copies onto the properties. Initialize can also seed the description
 * from its first argument, and it then starts dirty tracking. The default command closes the popup
 * if nothing changed and stops if validation fails. Otherwise it sends an add message when there
 * is no id and a change message when there is one; success publishes a change event and closes,
 * and failure shows a localized error.
 */
using AutoMapper;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    
    public sealed class EligibilityModifiersPopupEditViewModel : PopupValidatingViewModel
    {
        #region Constructor
        public EligibilityModifiersPopupEditViewModel()
        {
            // Every setter that calls Validate() depends on this validator, so it is assigned
            // before any property is written.
            Validator = new EligibilityModifiersPopupEditViewModelValidator();
            // The allowed Type codes are hard-coded here rather than loaded from reference data.
            TypeList = new List<string> { "A", "C", "D", "I", "L", "N", "P", "NL", "ICDP" };

        }
        #endregion

        #region Title

        public string Title
        {
            get { return "Add Eligibility Modifier"; }
        }

        #endregion

        #region EligibilityModifiers

        public EligibilityModifiers EligibilityModifiers
        {
            // A null value leaves the current properties untouched; otherwise AutoMapper writes
            // the matching properties through their setters, so they raise change notifications
            // and revalidate.
            set
            {
                if (value != null)
                    Mapper.Map(value, this);
            }
        }

        #endregion

        #region TypeList

        private List<string> typeList;
        public List<string> TypeList
        {
            get { return typeList; }
            set
            {
                typeList = value;
                RaisePropertyChanged(() => TypeList);
            }
        }

        #endregion

        #region EligibilityModifierId

        private string eligibilityModifierId;
        public string EligibilityModifierId
        {
            get { return eligibilityModifierId; }
            set
            {
                eligibilityModifierId = value;
                RaisePropertyChanged(() => EligibilityModifierId);
            }
        }

        #endregion

        #region ModifierDescription

        private string modifierDescription;
        public string ModifierDescription
        {
            get { return modifierDescription; }
            set 
            { 
                modifierDescription = value;
                RaisePropertyChanged(() => ModifierDescription);
                // Revalidating on every assignment keeps the error state in step with the text as
                // it is typed.
                Validate();
            }
        }

        #endregion

        #region Type

        private string type;
        public string Type
        {
            get { return type; }
            set
            {
                type = value;
                RaisePropertyChanged(() => Type);
                Validate();
            }
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return "Eligibility Modifier";
        }

        #endregion

        #region Initialize

        public override void Initialize(params object[] args)
        {
            // Only the first argument is used, as the initial description; for example,
            // Initialize("X") sets ModifierDescription to "X" and validates it.
            if (args != null)
                if (args.Length > 0)
                    ModifierDescription = args[0].ToString();

            // Tracking begins after seeding, so a description passed in is not counted as an
            // unsaved edit, and cancelling right away closes without a prompt.
            this.BeginDirtyTracking();

            SetDefaultFocus = true;
        }

        #endregion

        #region ExecuteDefaultCommand

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With nothing edited, the popup closes without sending any message.
            if (!IsDirty)
            {
                this.PopupUseCaseService.CloseChildUseCase(this);
                return;
            }

            if (!Validate())
                return;

            var messages = new List<IMessage>();

            // A null or empty id marks a new modifier; a record mapped in through
            // EligibilityModifiers carries its id and takes the change path.
            if (string.IsNullOrEmpty(this.EligibilityModifierId))
            {
                var addEligibilityModifier = new AddEligibilityModifier()
                {
                    ModifierDescription = ModifierDescription,
                    Type = Type
                };

                messages.Add(addEligibilityModifier);
            }
            else
            {
                var changeEligibilityModifier = new ChangeEligibilityModifier()
                {
                    EligibilityModifierId = EligibilityModifierId,
                    ModifierDescription = ModifierDescription,
                    Type = Type
                };

                messages.Add(changeEligibilityModifier);
            }

            if (messages.Count == 0)
                return;

            MessageService.Execute(messages.ToArray())
                .Subscribe(resp =>
                {
                    // Only the first response is read, which matches the single message built
                    // above.
                    if (resp[0].ResponseType == ResponseType.Success)
                    {
                        EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                        this.PopupUseCaseService.CloseChildUseCase(this);
                    }
                    else
                    {
                        // The response code is the key for looking up the error text in the
                        // module's error resources.
                        WorkspaceService.ShowError(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(resp[0].ResponseCode));
                    }
                    // Completion is signalled in both branches so the default command can finish
                    // whether the save succeeded or failed.
                    DefaultCommandCompletedObserver.OnCompleted();
                });

        }

        #endregion

        #region ExecuteCancelCommand

        protected override void ExecuteCancelCommand()
        {
            // Unsaved edits need a confirmation before closing, and the popup closes only if the
            // user confirms.
            if (this.IsDirty)
            {
                this.ConfirmationRequest.Raise(ConfirmationItem,
                (conf) =>
                {
                    if (conf.Confirmed)
                    {
                        this.PopupUseCaseService.CloseChildUseCase(this);
                    }
                });
            }
            else
            {
                this.PopupUseCaseService.CloseChildUseCase(this);
            }
        }

        #endregion
    }
}
