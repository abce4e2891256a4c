/*
 * Backs a popup form for adding or changing an employer. Each field setter raises change
 * notification and then revalidates through EmployerPopupEditViewModelValidator. Initialize can
 * prefill the name, loads the state list and only afterwards starts dirty tracking. Saving sends
 * an AddEmployer message when EmployerId is empty or a ChangeEmployer otherwise, both mapped from
 * this object, and on success publishes a change event and closes the popup. Cancelling asks for
 * confirmation only when there are unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using FluentValidation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Validators;
using AutoMapper;
using Microsoft.Practices.Prism;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EmployerPopupEditViewModel : PopupValidatingViewModel
    {
        /// <summary>
        /// Choices for StateId, filled by Initialize from the State reference data.
        /// </summary>
        private List<ReferenceData> stateList;
        public List<ReferenceData> StateList
        {
            get
            {
                return stateList;
            }
            set
            {
                // Only replacing the whole list raises notification; adding items to the current
                // list does not.
                this.stateList = value;
                this.RaisePropertyChanged(() => this.StateList);
            }
        }

        public EmployerPopupEditViewModel()
        {
            this.Validator = new EmployerPopupEditViewModelValidator();
            // Starts as an empty list so Initialize can append to it with AddRange.
            this.StateList = new List<ReferenceData>();
        }
        public string Title
        {
            // The same title is shown when editing an existing employer.
            get { return "Add Employer"; }
        }

        /// <summary>
        /// Write-only; AutoMapper copies the employer onto this object's properties through their
        /// setters, so each copied field revalidates, and a null employer is ignored.
        /// </summary>
        public Employer Employer
        {
            set
            {
                if (value != null)
                {
                    AutoMapper.Mapper.Map(value, this);
                }
            }
        }

        private string employerId;

        public string EmployerId
        {
            get { return employerId; }
            set
            {
                this.employerId = value;
                this.RaisePropertyChanged(() => this.EmployerId);
                // Validate runs on every field change, so errors show as soon as a value is typed
                // or mapped in.
                this.Validate();
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                this.name = value;
                this.RaisePropertyChanged(() => this.Name);
                this.Validate();
            }
        }

        private string abbreviation;
        public string Abbreviation
        {
            get { return abbreviation; }
            set
            {
                this.abbreviation = value;
                this.RaisePropertyChanged(() => this.Abbreviation);
                this.Validate();
            }
        }

        private string streetAddress;
        public string StreetAddress
        {
            get { return streetAddress; }
            set
            {
                this.streetAddress = value;
                this.RaisePropertyChanged(() => this.StreetAddress);
                this.Validate();
            }
        }

        private string streetAddressLine2;
        public string StreetAddressLine2
        {
            get { return streetAddressLine2; }
            set
            {
                this.streetAddressLine2 = value;
                this.RaisePropertyChanged(() => this.StreetAddressLine2);
                this.Validate();
            }
        }

        private string city;
        public string City
        {
            get { return city; }
            set
            {
                this.city = value;
                this.RaisePropertyChanged(() => this.City);
                this.Validate();
            }
        }

        private string stateId;
        public string StateId
        {
            get { return stateId; }
            set
            {
                this.stateId = value;
                this.RaisePropertyChanged(() => this.StateId);
                this.Validate();
            }
        }

        private string zip;
        public string Zip
        {
            get { return zip; }
            set
            {
                this.zip = value;
                this.RaisePropertyChanged(() => this.Zip);
                this.Validate();
            }
        }

        private string phone;
        public string Phone
        {
            get { return phone; }
            set
            {
                this.phone = value;
                this.RaisePropertyChanged(() => this.Phone);
                this.Validate();
            }
        }

        public override void Initialize(params object[] args)
        {
            if (args != null && args.Length > 0)
            {
                // The first argument is used as the employer name; this happens before
                // BeginDirtyTracking is called.
                this.Name = args[0].ToString();
            }
            // The form stays busy until the state list has finished loading.
            this.IsBusy = true;
            // Each batch of states is appended to the existing list, and the second callback runs
            // once the subscription completes.
            this.Ref.State.Subscribe(this.StateList.AddRange, () =>
            {
                // A copy is assigned so the StateList setter raises change notification for the
                // items appended in place.
                this.StateList = new List<ReferenceData>(this.StateList);
                this.IsBusy = false;
                // Tracking starts only after loading, so prefilled values and the state list are
                // in place before edits are tracked.
                this.BeginDirtyTracking();
                this.SetDefaultFocus = true;
            });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits the popup closes without validating or sending anything.
            if (!this.IsDirty)
            {
                this.PopupUseCaseService.CloseChildUseCase(this);
                return;
            }

            // An invalid form keeps the popup open with its validation errors.
            if (!this.Validate())
            {
                return;
            }

            var messages = new List<IMessage>();
            
            // Null or empty EmployerId means a new employer; any other value means an existing one
            // is changed.
            if (string.IsNullOrEmpty(this.EmployerId))
            {
                var add = new AddEmployer();
                Mapper.Map(this, add);
                messages.Add(add);
            }
            else
            {
                var change = new ChangeEmployer();
                Mapper.Map(this, change);
                messages.Add(change);
            }

            if (messages.Count == 0)
            {
                return;
            }

            // Exactly one message is sent, so the first response is the only one checked.
            this.MessageService.Execute(messages.ToArray()).Subscribe(x =>
            {
                if (x[0].ResponseType == ResponseType.Success)
                {
                    // Subscribers are told a maintenance item changed before the popup closes.
                    this.EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                    this.PopupUseCaseService.CloseChildUseCase(this);
                }
                else
                {
                    // On failure the popup stays open and the response code is shown as an error.
                    this.WorkspaceService.ShowError("Employer", x[0].ResponseCode);
                }
                // Signalled in both the success and failure branches.
                this.DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        protected override void ExecuteCancelCommand()
        {
            if (this.IsDirty)
            {
                // With unsaved edits the user must confirm; declining leaves the popup open.
                this.ConfirmationRequest.Raise(
                    this.ConfirmationItem, conf =>
                    {
                        if (conf.Confirmed)
                        {
                            this.PopupUseCaseService.CloseChildUseCase(this);
                        }
                    });
                return;
            }
            // With no edits the popup closes without asking.
            this.PopupUseCaseService.CloseChildUseCase(this);
        }
    }
}
