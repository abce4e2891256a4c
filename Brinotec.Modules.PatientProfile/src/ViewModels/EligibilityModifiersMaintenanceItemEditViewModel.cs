/*
 * Edits one eligibility modifier record for table maintenance. It creates a new record when no
 * EligibilityModifierId arrives in the navigation parameters, and changes the existing one
 * otherwise. Initialize loads an existing record through DataQueryService, copies it onto this
 * view model's properties with AutoMapper, and only then starts dirty tracking and sets focus.
 * ExecuteDefaultCommand sends an add or change message. On success it publishes
 * TableMaintenanceItemChangedEvent and navigates back; on failure it shows an error text looked up
 * by the response code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Validators;
using AutoMapper;
using FluentValidation;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// With the NonShared policy, each navigation gets its own instance, so field values do not
    /// leak between edits.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EligibilityModifiersMaintenanceItemEditViewModel : TableMaintenanceItemEditViewModel
    {
        /// <summary>
        /// Fixed list of allowed type codes, filled once in the constructor and offered to the
        /// view.
        /// </summary>
        private List<string> typeList;
        private string eligibilityModifierId;
        private string modifierDescription;
        private string type;


        public EligibilityModifiersMaintenanceItemEditViewModel()
        {
            // A local list is built and then assigned through the TypeList property, so
            // property-changed is raised for it.
            this.Validator = new EligibilityModifiersMaintenanceItemEditViewModelValidator();
            List<string> typeList = new List<string>();
            typeList.Add("I");
            typeList.Add("C");
            typeList.Add("D");
            typeList.Add("P");
            typeList.Add("IC");
            typeList.Add("ICD");
            typeList.Add("ICDP");
            typeList.Add("N");
            typeList.Add("L");
            typeList.Add("NL");
            this.TypeList = typeList;
        }

        /// <summary>
        /// This property can only be set. The loaded model is mapped onto this object's properties,
        /// so their setters raise change notifications and run validation. A null value is ignored
        /// and leaves the fields unchanged.
        /// </summary>
        public Brinotec.Modules.PatientProfile.Models.EligibilityModifiers EligibilityModifiers
        {
            set 
            {
                if (value != null)
                {
                    Mapper.Map(value, this);
                }
            }
        }



        public List<string> TypeList
        {
            get { return this.typeList; }
            set { this.typeList = value; this.RaisePropertyChanged(() => TypeList); }
        }


        public string EligibilityModifierId
        {
            get { return this.eligibilityModifierId; }
            set { this.eligibilityModifierId = value; this.RaisePropertyChanged(() => EligibilityModifierId); }
        }

        public string ModifierDescription
        {
            get { return this.modifierDescription; }
            // Revalidates on every change, so errors update as the user types.
            set { this.modifierDescription = value; this.RaisePropertyChanged(() => ModifierDescription); this.Validate(); }
        }

        public string Type
        {
            get { return this.type; }
            set { this.type = value; this.RaisePropertyChanged(() => Type); this.Validate(); }
        }


        public override string ToString()
        {
            return "Eligibility Modifier";
        }

        /// <summary>
        /// Starts busy and clears IsBusy only after the load completes, or at once when there is no
        /// id.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            this.IsBusy = true;
            // An empty or missing id means a new record, so no load is done.
            this.EligibilityModifierId = navigationContext.Parameters["EligibilityModifierId"];
            if (!string.IsNullOrEmpty(this.EligibilityModifierId))
            {
                // x is mapped through the EligibilityModifiers setter. The completion handler then
                // calls BeginDirtyTracking after the mapping has already run.
                this.DataQueryService.GetDataItem<Brinotec.Modules.PatientProfile.Models.EligibilityModifiers>("EligibilityModifier", this.EligibilityModifierId, false, 5).Subscribe(
                    x => this.EligibilityModifiers = x,
                    () =>
                    {
                        this.IsBusy = false;
                        // Dirty tracking is started only after the loaded values are in place.
                        this.BeginDirtyTracking();
                        this.SetDefaultFocus = true;
                        this.SetSecondaryFocus = false;
                    }
                    );
            }
            else
            {
                // A new record skips the load but runs the same steps the completion handler runs.
                this.IsBusy = false;
                this.BeginDirtyTracking();
                this.SetDefaultFocus = true;
                this.SetSecondaryFocus = false;
            }
        }


        protected override void ExecuteDefaultCommand(object obj)
        {
            // If nothing was edited, the form closes without sending a message and without
            // validating.
            if (!this.IsDirty)
            {
                this.KeepAlive = false;
                this.GoBack();
                return;
            }

            // Invalid input stops the save here, and the form stays open.
            if (!this.Validate()) return;

            var messages = new List<IMessage>();

            // The same id that chose between create and change in Initialize decides here whether
            // to send an add or a change message.
            if (string.IsNullOrEmpty(this.EligibilityModifierId))
            {
                var addEligibilityModifier = new AddEligibilityModifier()
                {
                    ModifierDescription = this.ModifierDescription,
                    Type = this.Type,
                };
                messages.Add(addEligibilityModifier);
            }
            else
            {
                var changeEligibilityModifier = new ChangeEligibilityModifier()
                {
                    EligibilityModifierId = this.EligibilityModifierId,
                    ModifierDescription = this.ModifierDescription,
                    Type = this.Type,
                };
                messages.Add(changeEligibilityModifier);
            }

            if (messages.Count == 0)
            {
                return;
            }

            this.MessageService.Execute(messages.ToArray()).Subscribe(
                resp =>
                {
                    // Only resp[0] is checked, because exactly one message is in the batch.
                    if (resp[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                        this.KeepAlive = false;
                        this.GoBack();
                    }
                    else
                    {
                        // The response code is used as the resource key for the error text, and
                        // this object's ToString value is used as the title.
                        this.RaiseErrorNotification(this.ToString(), Brinotec.Modules.PatientProfile.Resources.PatientProfileErrorStrings.ResourceManager.GetString(resp[0].ResponseCode), (Action<Confirmation>)null);
                    }

                    // Called after either outcome so that the caller of the default command learns
                    // the save attempt has finished.
                    this.DefaultCommandCompletedObserver.OnCompleted();

                });

        }
    }
}
