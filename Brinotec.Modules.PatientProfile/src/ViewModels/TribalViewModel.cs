/*
 * Backs the tribal section of a patient profile and routes its edits. The edit and add commands
 * only open workspace use cases by view name. Deleting an other tribe happens here: after the user
 * confirms, a RemoveOtherTribe message is sent, and a success publishes a
 * PatientProfileChangedEvent for other tribes. This view model reloads its own data, bypassing the
 * cache, only when tribal membership changes. It shows or hides the other-tribes part as the
 * loaded registration parameters ask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// The tribal section of the patient profile: tribe of membership, quantums, enrollment number
    /// and the other tribes, with the commands that edit them.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TribalViewModel : ProfileViewModelBase
    {
        /// <summary>
        /// Backing field of DisplayOtherTribes; it stays false until registration parameters arrive
        /// with AskForOtherTribes set.
        /// </summary>
        private bool displayOtherTribes;

        public TribalViewModel()
        {
            // The view binds to ConfirmationRequest to show the delete dialog, so it must exist
            // before DeleteOtherTribeCommand can run.
            ConfirmationRequest = new InteractionRequest<Confirmation>();
            EditTribalCommand = new DelegateCommand<object>(OnEditTribal);
            AddOtherTribeCommand = new DelegateCommand<object>(OnAddOtherTribe);
            DeleteOtherTribeCommand = new DelegateCommand<OtherTribes>(OnDeleteOtherTribe);
        }

        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        public DelegateCommand<object> EditTribalCommand { get; private set; }

        public DelegateCommand<object> AddOtherTribeCommand { get; private set; }

        public DelegateCommand<OtherTribes> DeleteOtherTribeCommand { get; private set; }

        /// <summary>
        /// Follows the division's registration parameter that asks for other tribes.
        /// </summary>
        public bool DisplayOtherTribes
        {
            get { return displayOtherTribes; }
            set
            {
                displayOtherTribes = value;
                RaisePropertyChanged(() => DisplayOtherTribes);
            }
        }

        /// <summary>
        /// Null parameters leave DisplayOtherTribes as it was rather than hiding the list.
        /// </summary>
        public override void RegistrationParametersLoaded()
        {
            if (RegistrationParameters != null)
            {
                DisplayOtherTribes = RegistrationParameters.AskForOtherTribes;
            }
        }

        private void OnEditTribal(object obj)
        {
            // Without edit rights or loaded demographics the command does nothing; the add and
            // delete commands use the same guard.
            if (CanEditPatient && Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "TribalEditView");
            }
        }

        private void OnAddOtherTribe(object obj)
        {
            if (CanEditPatient && Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "AddOtherTribeView");
            }
        }

        /// <summary>
        /// Removes one other tribe after the user confirms; the tribe is named by its entry's id.
        /// </summary>
        private void OnDeleteOtherTribe(OtherTribes otherTribe)
        {
            // An empty PatientId is also turned away, since the RemoveOtherTribe message is keyed
            // by it.
            if (!CanEditPatient || Demographics == null || otherTribe == null || String.IsNullOrEmpty(PatientId))
            {
                return;
            }

            ConfirmationRequest.Raise(new Confirmation { Title = "Confirm Delete", Content = "Are you sure you want to Delete this Other Tribe?" },
                conf =>
                {
                    // Cancelling the dialog ends here, so nothing is sent and IsBusy is never set.
                    if (!conf.Confirmed)
                    {
                        return;
                    }

                    IsBusy = true;
                    MessageService.Execute(new IMessage[] { new RemoveOtherTribe { PatientId = PatientId, TribeId = otherTribe.ID } })
                        .Subscribe(res =>
                        {
                            IsBusy = false;
                            // Only one message is sent, so its single response decides. A failure
                            // clears IsBusy but publishes nothing and shows no error.
                            if (res[0].ResponseType == ResponseType.Success)
                            {
                                EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.OtherTribes));
                            }
                        },
                        () => IsBusy = false);
                });
        }

        public override void OnPatientProfileChanged(PatientProfileChangedEvent args)
        {
            base.OnPatientProfileChanged(args);
            // Only tribal membership changes trigger a reload here; other kinds, including the
            // OtherTribes change a delete publishes, reach only the base handler.
            if (args.DataChanged == ProfileData.TribalMembership)
            {
                DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
            }
        }

        public override string ToString()
        {
            return "Tribal";
        }
    }
}
