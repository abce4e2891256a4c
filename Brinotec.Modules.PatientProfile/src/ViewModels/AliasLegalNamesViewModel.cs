/*
 * Backs the names and HRN section of a patient profile, with one command for each button or
 * double-click. The add, edit, preferred-name and HRN commands only open another use case through
 * PatientWorkspaceService.OpenPatientUseCase, passing the patient id and, for edits, the selected
 * item as a query value. The two delete commands do their own work. They ask for confirmation
 * through ConfirmationRequest, then send a single command message through MessageService while
 * IsBusy is set, and on success publish a PatientProfileChangedEvent naming the data that changed.
 * Each handler first checks an edit-permission flag and that Demographics is loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Client.Infrastructure;
using Brinotec.Common;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Microsoft.Practices.Prism;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// With the NonShared policy, MEF creates a new instance for each import, so the Messages list
    /// and command objects are not shared between open profiles.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AliasLegalNamesViewModel : ProfileViewModelBase
    {
        /// <summary>
        /// The double-click commands reuse the edit handlers, so double-clicking a row does the
        /// same as pressing Edit. Alias commands take the alias text itself, while legal-name
        /// commands take the PatientNameChanges row.
        /// </summary>
        public AliasLegalNamesViewModel()
        {
            this.ConfirmationRequest = new InteractionRequest<Confirmation>();
            this.UpdatePreferredNameCommand = new DelegateCommand<string>(this.OnUpdatePreferredName);
            this.AddAliasCommand = new DelegateCommand<object>(this.OnAddAlias);
            this.EditAliasCommand = new DelegateCommand<string>(this.OnEditAlias);
            this.DeleteAliasCommand = new DelegateCommand<string>(this.OnDeleteAlias);
            this.DoubleClickAliasCommand = new DelegateCommand<string>(this.OnEditAlias);
            this.AddLegalNameCommand = new DelegateCommand<object>(this.OnAddLegalName);
            this.EditLegalNameCommand = new DelegateCommand<PatientNameChanges>(this.OnEditLegalName);
            this.DeleteLegalNameCommand = new DelegateCommand<PatientNameChanges>(this.OnDeleteLegalName);
            this.DoubleClickLegalNameCommand = new DelegateCommand<PatientNameChanges>(this.OnEditLegalName);
            // HRN changes are gated by CanEditHrn, not by CanEditPatient like the other commands.
            this.ChangeHrnCommand = new DelegateCommand<object>(this.OnChangeHrn);
        }

        public System.Windows.Input.ICommand UpdatePreferredNameCommand { get; set; }
        public System.Windows.Input.ICommand AddAliasCommand { get; set; }
        public System.Windows.Input.ICommand EditAliasCommand { get; set; }
        public System.Windows.Input.ICommand DeleteAliasCommand { get; set; }
        public System.Windows.Input.ICommand DoubleClickAliasCommand { get; set; }

        public System.Windows.Input.ICommand AddLegalNameCommand { get; set; }
        public System.Windows.Input.ICommand EditLegalNameCommand { get; set; }
        public System.Windows.Input.ICommand DeleteLegalNameCommand { get; set; }
        public System.Windows.Input.ICommand DoubleClickLegalNameCommand { get; set; }
        public System.Windows.Input.ICommand ChangeHrnCommand { get; set; }

        /// <summary>
        /// Raised only by the two delete handlers. The delete goes ahead only when the view's
        /// handler invokes the callback with Confirmed set to true.
        /// </summary>
        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        /// <summary>
        /// Replaced with a new list on every confirmed delete, and holds the one command sent for
        /// it.
        /// </summary>
        private List<IMessage> Messages { get; set; }

        /// <summary>
        /// The current preferred name is passed to the editor view. A null PreferredName is sent as
        /// an empty string, so the query value is never null.
        /// </summary>
        private void OnUpdatePreferredName(object obj)
        {
            if (!this.CanEditPatient || this.Demographics == null)
                return;
            var value = new Microsoft.Practices.Prism.UriQuery();
            value.Add("PatientPrefferedName", string.IsNullOrEmpty(this.Demographics.PreferredName) ? string.Empty : this.Demographics.PreferredName);
            this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "PrefferedNameEditView", value);
        }

        private void OnAddLegalName(object obj)
        {
            if (this.CanEditPatient && this.Demographics != null)
            {
                // Opens the same view name that the edit handler uses, but without a
                // PatientLegalNameId parameter.
                this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "AddLegalNameView");
            }
        }

        private void OnEditLegalName(PatientNameChanges obj)
        {
            // A null row is ignored. The id is turned into a string because UriQuery values are
            // strings.
            if (this.CanEditPatient && this.Demographics != null && obj != null)
                this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "AddLegalNameView", new Microsoft.Practices.Prism.UriQuery
                {
                    { "PatientLegalNameId", obj.ID.ToString() }
                });
        }

        private void OnDeleteLegalName(PatientNameChanges obj)
        {
            // PatientId must also be non-empty here because it is written into the delete command.
            if (this.CanEditPatient && this.Demographics != null && obj != null && !string.IsNullOrEmpty(this.PatientId))
            {
                // Nothing is sent until the user answers. On cancel the callback does nothing.
                this.ConfirmationRequest.Raise(new Confirmation { Title = "Confirm Delete", Content = "Are you sure you want to Delete this Legal Name?" },
                    conf =>
                    {
                        if (conf.Confirmed)
                        {
                            this.Messages = new List<Common.Messages.IMessage>();
                            var commitCommand = new DeletePatientLegalName();
                            commitCommand.PatientId = this.PatientId;
                            commitCommand.LegalNameId = obj.ID;
                            Messages.Add(commitCommand);

                            this.IsBusy = true;

                            // Execute returns an observable of responses. Only res[0] is read,
                            // because exactly one message was sent.
                            this.MessageService.Execute(Messages.ToArray()).Subscribe(
                                res =>
                                {
                                    this.IsBusy = false;
                                    if (res[0].ResponseType == ResponseType.Success)
                                    {
                                        this.EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.PatientLegalName));

                                        // CloseChildUseCase is posted to the UI dispatcher because
                                        // the response callback may not run on the UI thread. Both
                                        // branches close the view; only the success branch
                                        // publishes the change event.
                                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            this.PopupUseCaseService.CloseChildUseCase(this);
                                        }));
                                    }

                                    else
                                    {
                                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            this.PopupUseCaseService.CloseChildUseCase(this);
                                        }));
                                    }
                                },
                                () =>
                                {
                                    // The completion handler also clears IsBusy, which covers a
                                    // sequence that completes without delivering any response.
                                    this.IsBusy = false;
                                });
                        }
                    });
            }
        }

        private void OnChangeHrn(object obj)
        {
            if (this.CanEditHrn && this.Demographics != null)
            {
                this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "ChangeHrnView");
            }
        }

        private void OnAddAlias(object obj)
        {
            if (this.CanEditPatient && this.Demographics != null)
            {
                this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "AddAliasView");
            }
        }

        /// <summary>
        /// Aliases have no id here, so the alias text itself is passed as the PatientAliasName
        /// query value. An empty string is ignored.
        /// </summary>
        private void OnEditAlias(string str)
        {
            if (this.CanEditPatient && this.Demographics != null && !string.IsNullOrEmpty(str))
                this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "AddAliasView", new Microsoft.Practices.Prism.UriQuery { { "PatientAliasName", str } });
        }

        private void OnDeleteAlias(string str)
        {
            // Same guards as the legal-name delete, with the alias text in place of the row.
            if (this.CanEditPatient && this.Demographics != null && !string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(this.PatientId))
            {
                this.ConfirmationRequest.Raise(new Confirmation { Title = "Confirm Delete", Content = "Are you sure you want to Delete this Alias?" },
                    conf =>
                    {
                        if (conf.Confirmed)
                        {
                            this.Messages = new List<Common.Messages.IMessage>();
                            var commitCommand = new RemoveAlias();
                            commitCommand.PatientId = this.PatientId;
                            // The alias to remove is identified only by its text.
                            commitCommand.Alias = str;
                            Messages.Add(commitCommand);

                            this.IsBusy = true;

                            this.MessageService.Execute(Messages.ToArray()).Subscribe(
                                res =>
                                {
                                    this.IsBusy = false;
                                    if (res[0].ResponseType == ResponseType.Success)
                                    {
                                        this.EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.PatientAlias));

                                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            this.PopupUseCaseService.CloseChildUseCase(this);
                                        }));
                                    }

                                    else
                                    {
                                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            this.PopupUseCaseService.CloseChildUseCase(this);
                                        }));
                                    }
                                },
                                () =>
                                {
                                    this.IsBusy = false;
                                });
                        }

                    });
            }
        }

        /// <summary>
        /// Returns the fixed title text for this section.
        /// </summary>
        public override string ToString()
        {
            return "Names & HRN";
        }
    }
}
