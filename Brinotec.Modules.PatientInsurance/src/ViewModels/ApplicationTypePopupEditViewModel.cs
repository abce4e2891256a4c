/*
 * A popup that edits one application type name and sends an add or a change message, depending on
 * whether PatientApplicationTypeId is set. Initialize takes the name from its first argument and
 * then starts dirty tracking. Every ApplicationType assignment re-runs
 * ApplicationTypePopupEditViewModelValidator. The default command closes an unchanged popup,
 * otherwise validates and sends the message through MessageService. On success it publishes
 * TableMaintenanceItemChangedEvent and closes. Cancel asks for confirmation only when there are
 * unsaved changes.
 */
using FluentValidation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ApplicationTypePopupEditViewModel : PopupValidatingViewModel
    {
        public ApplicationTypePopupEditViewModel()
            : base()
        {
            this.Validator = new ApplicationTypePopupEditViewModelValidator();
        }

        public string Title
        {
            get
            {
                // The title stays the same even when an id is set and the popup changes an
                // existing entry.
                return "Add Application Type";
            }
        }

        string patientApplicationTypeId;
        public string PatientApplicationTypeId
        {
            get { return patientApplicationTypeId; }
            set
            {
                patientApplicationTypeId = value;
                RaisePropertyChanged(() => PatientApplicationTypeId);
            }
        }

        string applicationType;
        public string ApplicationType
        {
            get { return applicationType; }
            set
            {
                applicationType = value;
                RaisePropertyChanged(() => ApplicationType);
                // Validation runs on every assignment, including the one made in Initialize.
                Validate();
            }
        }

        public override void Initialize(params object[] args)
        {
            if (args != null && args.Length != 0)
            {
                // Only the first argument is used, as text through ToString.
                ApplicationType = args[0].ToString();
            }

            IsBusy = true;
            // Tracking begins only after the initial ApplicationType has been assigned.
            BeginDirtyTracking();
            SetDefaultFocus = true;
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // An unchanged popup closes without validating or sending anything.
            if (!IsDirty)
            {
                PopupUseCaseService.CloseChildUseCase(this);
                return;
            }

            if (!Validate()) { return; }

            var messages = new List<IMessage>();

            // For example, a null or empty id sends AddPatientApplicationType with only the name.
            // An id of "7" sends ChangePatientApplicationType carrying both "7" and the name.
            if (string.IsNullOrEmpty(PatientApplicationTypeId))
            {
                messages.Add(new AddPatientApplicationType
                {
                    ApplicationType = ApplicationType
                });
            }
            else
            {
                messages.Add(new ChangePatientApplicationType
                {
                    PatientApplicationTypeId = PatientApplicationTypeId,
                    ApplicationType = ApplicationType
                });
            }

            if (messages.Count == 0) { return; }

            MessageService.Execute(messages.ToArray())
                .Subscribe(
                    resp =>
                    {
                        // Only one message is sent, so only the first response is examined.
                        if (resp[0].ResponseType == ResponseType.Success)
                        {
                            EventAggregator.Publish<Brinotec.Client.Infrastructure.Events.TableMaintenanceItemChangedEvent>(new Brinotec.Client.Infrastructure.Events.TableMaintenanceItemChangedEvent());
                            PopupUseCaseService.CloseChildUseCase(this);
                        }
                        else
                        {
                            WorkspaceService.ShowError("Patient Application Type", resp[0].ResponseCode);
                        }

                        // Completion is signalled on success, on a failure response and on an
                        // exception. After a failure the popup stays open.
                        DefaultCommandCompletedObserver.OnCompleted();
                    },
                    ex =>
                    {
                        WorkspaceService.ShowError("Patient Application Type", ex.Message);
                        DefaultCommandCompletedObserver.OnCompleted();
                    });
        }

        protected override void ExecuteCancelCommand()
        {
            // With unsaved changes, ConfirmationRequest is raised and the popup closes only if the
            // user confirms. Otherwise it closes at once.
            if (IsDirty)
                ConfirmationRequest.Raise(
                    this.ConfirmationItem,
                    conf =>
                    {
                        if (conf.Confirmed)
                        {
                            PopupUseCaseService.CloseChildUseCase(this);
                        }
                    });
            else
            {
                PopupUseCaseService.CloseChildUseCase(this);
            }
        }
    }
}
