/*
 * Backs a patient's document summary. Its commands open the RHI, NPP, death information and
 * advance directive screens for the current patient, and delete an advance directive once the user
 * confirms. A delete sends a single RemoveAdvanceDirective message through MessageService. On
 * success it publishes a PatientProfileChangedEvent for advance directives so that listeners can
 * react, and on either outcome it closes this view model's child use case.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism;
using System.Windows.Input;
using System.Collections.Generic;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DocumentSummaryViewModel : ProfileViewModelBase
    {
        /// <summary>
        /// Holds the messages of the latest delete and is replaced with a new list on each
        /// confirmed delete.
        /// </summary>
        private List<IMessage> Messages { get; set; }

        /// <summary>
        /// OnDeleteAdvanceDirective raises this to ask the view for confirmation, and the view's
        /// answer comes back through the callback passed with the request.
        /// </summary>
        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        public DocumentSummaryViewModel()
        {
            ConfirmationRequest = new InteractionRequest<Confirmation>();

            RhiEditCommand = new DelegateCommand<object>(OnRhiEdit);
            NppEditCommand = new DelegateCommand<object>(OnNppEdit);
            DeathInfoEditCommand = new DelegateCommand<object>(OnDeathInfoEdit);

            AddAdvanceDirectiveCommand = new DelegateCommand<object>(OnAddAdvanceDirective);
            EditAdvanceDirectiveCommand = new DelegateCommand<AdvanceDirective>(OnEditAdvanceDirective);
            DeleteAdvanceDirectiveCommand = new DelegateCommand<AdvanceDirective>(OnDeleteAdvanceDirective);
        }

        public ICommand RhiEditCommand { get; private set; }
        public ICommand NppEditCommand { get; private set; }
        public ICommand DeathInfoEditCommand { get; private set; }
        public ICommand AddAdvanceDirectiveCommand { get; private set; }
        public ICommand EditAdvanceDirectiveCommand { get; private set; }
        public ICommand DeleteAdvanceDirectiveCommand { get; private set; }

        /// <summary>
        /// Opens the advance directive screen with no query, for a new entry.
        /// OnEditAdvanceDirective opens the same screen with the directive's ID in the query.
        /// </summary>
        private void OnAddAdvanceDirective(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "AddAdvanceDirectiveView");
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one checks only that a directive was passed, not that
        /// Demographics has loaded.
        /// </summary>
        private void OnEditAdvanceDirective(AdvanceDirective obj)
        {
            if (obj != null)
            {
                UriQuery query = new UriQuery();
                query.Add("PatientAdvanceDirectiveId", obj.ID);
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "AddAdvanceDirectiveView", query);
            }
        }

        private void OnDeleteAdvanceDirective(AdvanceDirective obj)
        {
            // The confirmation is raised only when the patient may be edited, a record and a
            // directive are present and PatientId is not empty. Otherwise the command does
            // nothing.
            if (CanEditPatient && Demographics != null && obj != null && !String.IsNullOrEmpty(PatientId))
            {
                ConfirmationRequest.Raise(
                    new Confirmation()
                    {
                        Title = "Confirm Delete",
                        Content = "Are you sure you want to Delete this Advance Directive?",

                    }, conf =>
                    {
                        if (conf.Confirmed)
                        {
                            // The batch holds exactly one message, so res[0] below is that
                            // message's response.
                            Messages = new List<IMessage>();
                            Messages.Add(new RemoveAdvanceDirective()
                            {
                                PatientId = this.PatientId,
                                AdvanceDirectiveId = obj.ID
                            });

                            IsBusy = true;
                            MessageService.Execute(Messages.ToArray())
                            .Subscribe((res) =>
                            {
                                IsBusy = false;
                                // Success publishes an advance directive change for this patient.
                                // Both outcomes close this child use case, posted to the UI thread
                                // through the dispatcher.
                                if (res[0].ResponseType == ResponseType.SuccessPath)
                                {
                                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.AdvanceDirective));
                                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        PopupUseCaseService.CloseChildUseCase(this);
                                    });
                                }
                                else
                                {
                                    var response = res[0].ResponseCode;
                                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        PopupUseCaseService.CloseChildUseCase(this);
                                    });
                                }
                            },
                            () =>
                            {
                                // IsBusy is cleared on completion here as well as in the result
                                // handler above.
                                IsBusy = false;

                            });
                        }
                    });
            }
        }

        /// <summary>
        /// Each of these opens the named screen for the current patient once Demographics has
        /// loaded.
        /// </summary>
        private void OnRhiEdit(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "RhiEditView");
            }
        }

        private void OnNppEdit(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "NppEditView");
            }
        }

        private void OnDeathInfoEdit(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "DeathInfoEditView");
            }
        }

        public override string ToString()
        {
            return "Document Summary";
        }
    }
}
