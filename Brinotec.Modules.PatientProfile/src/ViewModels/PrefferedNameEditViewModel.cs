/*
 * Edits a patient's preferred name, starting from the "PatientPrefferedName" navigation parameter.
 * When nothing changed, saving just closes the workspace. Otherwise GetMessage picks a remove
 * message for a blank name and a change message for any other name, and sends it. A success
 * response publishes a profile-changed event and resets the workspace; any other response shows
 * the error text for its response code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Resources;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class PrefferedNameEditViewModel : PatientWorkspaceEditViewModel
    {
        public ChangePreferredName ChangeMessage { get; set; }
    
        public RemovePreferredName RemoveMessage { get; set; }

        public PrefferedNameEditViewModel()
        { }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;

            // A null or empty parameter becomes string.Empty, so PreferredName is non-null when
            // GetMessage calls Trim.
            PreferredName = !string.IsNullOrEmpty(navigationContext.Parameters["PatientPrefferedName"]) ? navigationContext.Parameters["PatientPrefferedName"] : string.Empty;
            // Started after the initial name is assigned.
            BeginDirtyTracking();

            IsBusy = false;
        }

        private string preferredName;

        public string PreferredName
        {
            get { return preferredName; }
            set
            {
                preferredName = value;
                RaisePropertyChanged(() => PreferredName);
            }
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            if (IsDirty)
            {
                // With no PatientId nothing is sent, and the completion observer is not signalled.
                if (!string.IsNullOrEmpty(PatientId))
                {
                    var message = GetMessage();


                    if (message == null)
                    {
                        return;
                    }

                    MessageService.Execute(message)
                      .Subscribe((List<Common.Messages.MessageResponse> res) => // This code block is run after execution of the message.
                      {
                          // Only the first response decides the outcome; any further responses are
                          // ignored.
                          if (res[0].ResponseType == Common.Messages.ResponseType._ResponseSuccess)
                          {
                              EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.PreferredName)); // Notify that parent elements can update their content
                              KeepAlive = false;
                              PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                          }
                          else
                          {
                              RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                          }

                          // Signalled inside the response handler, so it fires for both the
                          // success and the error outcome.
                          DefaultCommandCompletedObserver.OnCompleted();
                      });
                }
            }
            else
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
            }
        }

        #region Methods

        /// <summary>
        /// Also stores the built message in RemoveMessage or ChangeMessage; the other property
        /// keeps whatever value it held before.
        /// </summary>
        public Common.Messages.IMessage GetMessage()
        {        
            // Whitespace-only names count as blank: "   " produces RemovePreferredName. Both
            // branches send the untrimmed text.
            if (this.PreferredName.Trim() == string.Empty)
            {
                RemoveMessage = new RemovePreferredName();
                RemoveMessage.PreferredNameText = PreferredName;
                RemoveMessage.PatientId = PatientId;
                return RemoveMessage as Common.Messages.IMessage;
            }
            else
            {
                ChangeMessage = new ChangePreferredName();
                ChangeMessage.PreferredNameText = PreferredName;
                ChangeMessage.PatientId = PatientId;
                return ChangeMessage as Common.Messages.IMessage;
            }
        }

        /// <summary>
        /// Supplies the title passed to RaiseErrorNotification when a save fails.
        /// </summary>
        public override string ToString()
        {
            return "Preferred Name";
        }

        #endregion
    }
}
