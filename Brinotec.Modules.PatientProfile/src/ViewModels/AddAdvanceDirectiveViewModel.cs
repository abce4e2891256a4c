/*
 * A view model for creating or editing a patient's advance directive. Initialize loads the
 * eligibility modifiers with code "A". When the navigation parameters carry a directive id, it
 * also loads that directive and maps it onto the editable properties, and the loaded directive
 * then marks the screen as being in edit mode. ExecuteDefaultCommand closes the workspace if
 * nothing changed. Otherwise it validates and sends either a change message (directive loaded) or
 * an add message (none loaded). On success it publishes a profile-changed event and resets the
 * workspace; on failure it shows an error text looked up by the response code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using AutoMapper;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Validators;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Exported to MEF as NonShared, so each import receives its own instance and no edit state is
    /// shared between screens.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class AddAdvanceDirectiveViewModel : PatientWorkspaceEditViewModel
    {
        /// <summary>
        /// Backing field for the eligibility modifiers, already filtered to those whose Code is
        /// "A".
        /// </summary>
        private List<EligibilityModifiers> eligibilityModifierList;
        /// <summary>
        /// Null means the screen adds a new directive; a non-null value switches
        /// ExecuteDefaultCommand to the change path and supplies the id to update.
        /// </summary>
        private AdvanceDirective advanceDirective = null;
        /// <summary>
        /// Holds the last add message built by ExecuteDefaultCommand; it stays null on the edit
        /// path.
        /// </summary>
        public AddAdvanceDirective AddMessage { get; private set; }
        public ChangeAdvanceDirective ChangeMessage { get; private set; }

        public AddAdvanceDirectiveViewModel()
            : base()
        {
            // The validator assigned here is what every property setter and ExecuteDefaultCommand
            // run through Validate().
            this.Validator = new AddAdvanceDirectiveViewModelValidator();
        }

        public List<EligibilityModifiers> EligibilityModifierList
        {
            get
            {
                return eligibilityModifierList;
            }
            set
            {
                eligibilityModifierList = value;
                this.RaisePropertyChanged(() => this.EligibilityModifierList);
            }
        }

        public AdvanceDirective AdvanceDirective
        {
            get
            {
                return advanceDirective;
            }
            set
            {
                advanceDirective = value;
                this.RaisePropertyChanged(() => this.AdvanceDirective);
            }
        }


        public override string ToString()
        {
            return "Add Advance Directive";
        }

        /// <summary>
        /// When overridden in a derived class, will be invoked when the view model is instantiated as a view for the given navigation
        /// context.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            // A missing parameter collection or an empty id sends control to the add path, where
            // only the modifiers are loaded.
            if (navigationContext.Parameters != null && !String.IsNullOrEmpty(navigationContext.Parameters["PatientAdvanceDirectiveId"]))
            {
                string advanceDirectiveId = navigationContext.Parameters["PatientAdvanceDirectiveId"];
                var callAdvanceDirective = DataQueryService.GetDataItem<AdvanceDirective>("AdvanceDirective", advanceDirectiveId.ToString(), true, 5);

                var callEligibilityModifiers = DataQueryService.GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all", false, 480);
                // CombineLatest emits once both sources have produced a value. The list it passes
                // is in argument order, so index 0 holds the modifiers and index 1 holds the
                // directive.
                var obs = Observable.CombineLatest<object>(callEligibilityModifiers, callAdvanceDirective)
                    .Subscribe(xlist =>
                    {
                        this.EligibilityModifierList =
                                        (from x in (xlist[0] as IEnumerable<EligibilityModifiers>)
                                         where x.Code == "A"
                                         select x).ToList();

                        AdvanceDirective = xlist[1] as AdvanceDirective;

                        // Mapping copies the loaded directive's fields onto this view model
                        // through the property setters, so each copied field also re-runs
                        // validation.
                        Mapper.Map<AdvanceDirective, AddAdvanceDirectiveViewModel>(AdvanceDirective, this);
                    }, () =>
                    {
                        // Dirty tracking starts only after the sources complete, which comes after
                        // the mapping above, so the values set by loading are in place before
                        // tracking begins.
                        this.BeginDirtyTracking();
                        this.IsBusy = false;
                    });
            }
            else
            {
                // Add path: only the modifier list is needed, and busy state and dirty tracking
                // are settled as soon as it arrives.
                var obs = DataQueryService.GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all", false, 480)
                    .Subscribe(xlist =>
                    {
                        this.EligibilityModifierList =
                                        (from x in xlist
                                         where x.Code == "A"
                                         select x).ToList();
                        this.BeginDirtyTracking();
                        this.IsBusy = false;
                    });
            }
        }
        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits, the workspace is reset without sending any message.
            if (!this.IsDirty)
            {
                this.KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                return;
            }

            // An invalid form stops here and nothing is sent.
            if (!this.Validate())
            {
                return;
            }

            if (AdvanceDirective != null)
            {
                //Edit
                ChangeMessage = new ChangeAdvanceDirective();
                Mapper.Map<AddAdvanceDirectiveViewModel, ChangeAdvanceDirective>(this, ChangeMessage);
                // The id of the record to change comes from the directive loaded in Initialize,
                // not from the mapped view-model fields.
                ChangeMessage.AdvanceDirectiveId = AdvanceDirective.ID;
                this.MessageService.Execute(ChangeMessage).Subscribe(res =>
                {
                    // Only the first response in the result is inspected to decide success.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.AdvanceDirective));

                        this.KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                    }
                    else
                    {
                        // The response code is used as a resource key, so the user sees the
                        // localized text registered for that code.
                        this.RaiseErrorNotification(this.ToString(), Brinotec.Modules.PatientProfile.Resources.PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                    }
                }, () =>
                {
                    // The completion observer is signalled once the message stream ends, whether
                    // the response succeeded or failed, and only if an observer is attached.
                    if (this.DefaultCommandCompletedObserver != null)
                    {
                        this.DefaultCommandCompletedObserver.OnCompleted();
                    }
                });
            }
            else
            {
                //Add
                AddMessage = new AddAdvanceDirective();
                Mapper.Map<AddAdvanceDirectiveViewModel, AddAdvanceDirective>(this, AddMessage);

                this.MessageService.Execute(AddMessage).Subscribe(res =>
                {
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.AdvanceDirective));

                        this.KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                    }
                    else
                    {
                        this.RaiseErrorNotification(this.ToString(), Brinotec.Modules.PatientProfile.Resources.PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                    }
                }, () =>
                {
                    if (this.DefaultCommandCompletedObserver != null)
                    {
                        this.DefaultCommandCompletedObserver.OnCompleted();
                    }
                });
            }
        }

        private string _MessageId;
        /// <summary>
        /// This setter and those below it raise the change notification and then re-validate, so
        /// validation messages follow every edit.
        /// </summary>
        public string MessageId
        {
            get
            {
                return this._MessageId;
            }
            set
            {
                this._MessageId = value;
                this.RaisePropertyChanged(() => this.MessageId);
                this.Validate();
            }
        }

        private DateTime _DateOfEntry;
        public DateTime DateOfEntry
        {
            get
            {
                return this._DateOfEntry;
            }
            set
            {
                this._DateOfEntry = value;
                this.RaisePropertyChanged(() => this.DateOfEntry);
                this.Validate();
            }
        }

        private bool _Directive;
        public bool Directive
        {
            get
            {
                return this._Directive;
            }
            set
            {
                this._Directive = value;
                this.RaisePropertyChanged(() => this.Directive);
                this.Validate();
            }
        }

        private string _TypeId;
        public string TypeId
        {
            get
            {
                return this._TypeId;
            }
            set
            {
                this._TypeId = value;
                this.RaisePropertyChanged(() => this.TypeId);
                this.Validate();
            }
        }

        private string _Reason;
        public string Reason
        {
            get
            {
                return this._Reason;
            }
            set
            {
                this._Reason = value;
                this.RaisePropertyChanged(() => this.Reason);
                this.Validate();
            }
        }

    }
}
