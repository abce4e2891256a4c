/*
 * Shows a patient's legal documents and drives their add, edit and delete actions. Add and edit
 * both open the AddLegalDocumentView use case in the patient workspace; edit also passes the
 * selected document's ID in the query. Delete asks for confirmation, then sends a
 * DeletePatientLegalDocument message through MessageService. It publishes a
 * PatientProfileChangedEvent on success and closes the child use case whatever the response.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Linq;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using System.Windows.Input;
using System.Windows;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;


namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LegalDocumentsViewModel : ProfileViewModelBase
    {
        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

      
        public LegalDocumentsViewModel()
        {
            AddDocumentCommand = new DelegateCommand(OnAddDocument);
            // Edit and double-click share the handler and the non-null guard, so double-clicking a
            // document acts the same as Edit.
            EditDocumentCommand = new DelegateCommand<PatientsLegalDocs>(OnEditDocument, CanEditDocument);
            DoubleClickCommand = new DelegateCommand<PatientsLegalDocs>(OnEditDocument, CanEditDocument);
            DeleteDocumentCommand = new DelegateCommand<PatientsLegalDocs>(OnDeleteDocument, CanDeleteDocument);
            ConfirmationRequest = new InteractionRequest<Confirmation>();
        }
        
        private bool CanEditDocument(PatientsLegalDocs obj)
        {
            return obj != null;
        }

        private bool CanDeleteDocument(PatientsLegalDocs obj)
        {
            return obj != null;
        }

        /// <summary>
        /// Does nothing while Demographics is null.
        /// </summary>
        private void OnAddDocument()
        {
            if (Demographics != null)
            {
              
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "AddLegalDocumentView");
            }
        }
        /// <summary>
        /// Replaced on every confirmed delete and holds the single message sent as one batch.
        /// </summary>
        List<IMessage> Messages { get; set; }
        private void OnDeleteDocument(PatientsLegalDocs obj)
        {
            // A null document or an empty PatientId skips the confirmation entirely.
            if (obj != null && !string.IsNullOrEmpty(PatientId))
            {
                ConfirmationRequest.Raise(new Confirmation() { Title = "Confirm Delete", Content = "Are you sure you want to Delete this Document?" }, conf =>
                {
                    //if request is successful
                    if (conf.Confirmed)
                    {
                        Messages = new List<IMessage>();
                        DeletePatientLegalDocument msg = new DeletePatientLegalDocument();
                        msg.PatientId = this.PatientId;
                        

                        msg.PatientLegalDocumentId = obj.ID.ToString();


                        Messages.Add(msg);
                        IsBusy = true;

                        // Only the first response decides the outcome. IsBusy is cleared in the
                        // result handler and again on completion.
                        MessageService.Execute(Messages.ToArray()).Subscribe(res =>
                           {
                               IsBusy = false;
                               
                               if(res[0].ResponseType == ResponseType.Success)
                               {
                                   EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.PatientLegalDocs));

                                   // Posted through Deployment.Current.Dispatcher so the close
                                   // runs on the UI thread.
                                   Deployment.Current.Dispatcher.BeginInvoke(() =>
                                   {
                                    // close the child patient window
                                    this.PopupUseCaseService.CloseChildUseCase(this);
                                   });
                               }
                               else
                               {
                                   // On failure the child use case is closed the same way, but no
                                   // change event is published and no error is shown.
                                   Deployment.Current.Dispatcher.BeginInvoke(() =>
                                   {
                                    // close the child patient window
                                    this.PopupUseCaseService.CloseChildUseCase(this);
                                   });
                               }
                           },
                    () =>
                    {
                        IsBusy = false;
                    });
                    }
                });
            }
        }
 
        private void OnEditDocument(PatientsLegalDocs obj)
        {
            if (obj != null)
            {
                UriQuery u = new UriQuery();
                // The document ID goes in the query under PatientLegalDocId, so the opened view
                // knows which document to edit.
                u.Add("PatientLegalDocId", obj.ID.ToString() );

                PatientWorkspaceService.OpenPatientUseCase(PatientId, "AddLegalDocumentView", u);
            }
        }


        public override string ToString()
        {
            return "Legal Documents";
        }

     

        public ICommand AddDocumentCommand { get; set; }
        public ICommand EditDocumentCommand { get; set; }
        public ICommand DoubleClickCommand { get; set; }
        public ICommand DeleteDocumentCommand { get; set; }
        public ICommand SelectDocumentCommand { get; set; }

    }
}
