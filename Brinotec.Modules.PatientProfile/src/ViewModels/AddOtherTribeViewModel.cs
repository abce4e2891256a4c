/*
 * Lets the user add another tribe and tribe quantum to a patient's profile and submit them as an
 * AddOtherTribe message. Each edit to the tribe or the quantum revalidates and signals the default
 * command to re-check whether it can run. The default command validates again and maps the view
 * model onto a new message. It sends the message through MessageService; on success it publishes a
 * profile-changed event for OtherTribes and resets the patient workspace, otherwise it shows an
 * error text looked up from the response code.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Reactive.Linq;
    using System.Windows.Input;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Modules.PatientProfile.Messages;
    using Brinotec.Modules.PatientProfile.Models;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Modules.PatientProfile.Resources;
    using Brinotec.Modules.PatientProfile.Validators;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed partial class AddOtherTribeViewModel : PatientWorkspaceEditViewModel
    {
        private string tribeQuantum;
        private Tribe otherTribe;

        private ObservableCollection<Tribe> tribeList;

        public AddOtherTribe ChangeMessage { get; private set; }

        public AddOtherTribeViewModel()
        {
            // Validate() in both setters and in ExecuteDefaultCommand checks against this
            // validator.
            Validator = new AddOtherTribeViewModelValidator();
            OtherTribeSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteOtherTribeSearchCommand);
            TribeSelectedCommand = new DelegateCommand<Tribe>(ExecuteTribeSelectedCommand);
            TribeList = new ObservableCollection<Tribe>();
        }

        public string TribeQuantum
        {
            get
            {
                return tribeQuantum;
            }
            set
            {
                tribeQuantum = value;
                RaisePropertyChanged(() => TribeQuantum);
                // Each change revalidates, then pushes true to the default command's can-execute
                // observer; OtherTribe follows the same steps.
                Validate();
                DefaultCommadCanExecuteObserver.OnNext(true);
            }
        }

        public Tribe OtherTribe
        {
            get
            {
                return otherTribe;
            }
            set
            {
                otherTribe = value;
                RaisePropertyChanged(() => OtherTribe);
                Validate();
                DefaultCommadCanExecuteObserver.OnNext(true);
            }
        }

        public ICommand OtherTribeSearchCommand { get; private set; }

        public ICommand TribeSelectedCommand { get; private set; }

        private void ExecuteTribeSelectedCommand(Tribe tribe)
        {
            // A selection without an ID clears OtherTribe, which through its setter revalidates
            // and refreshes the default command; a selection with an ID leaves OtherTribe
            // unchanged here.
            if (tribe.ID == null)
            {
                OtherTribe = null;
            }
        }

        public ObservableCollection<Tribe> TribeList
        {
            get
            {
                return tribeList;
            }
            set
            {
                tribeList = value;
                RaisePropertyChanged(() => TribeList);
            }
        }

        public override string ToString()
        {
            return "Add Other Tribe";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Nothing is loaded for this view, so it is not marked busy, and dirty tracking begins
            // only after base initialization and these settings.
            IsBusy = false;
            MinPrefixLength = 2;
            BeginDirtyTracking();
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // When validation fails at submit time, no message is built or sent and
            // DefaultCommandCompletedObserver is not signalled.
            if (!Validate())
            {
                return;
            }

            ChangeMessage = new AddOtherTribe();
            // AutoMapper copies the view model's matching properties onto the new message;
            // ChangeMessage keeps the message that was last sent.
            AutoMapper.Mapper.Map<AddOtherTribeViewModel, AddOtherTribe>(this, ChangeMessage);

            MessageService.Execute(new[] {ChangeMessage}).Subscribe(
                res =>
                    {
                        // Exactly one message is sent, so only the first response is examined.
                        if (res[0].ResponseType == Common.Messages.ResponseType.Success)
                        {
                            EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, Client.Infrastructure.Events.ProfileData.OtherTribes));
                            // On success the edit view stops being kept alive and the patient
                            // workspace is reset, after listeners have heard of the OtherTribes
                            // change.
                            KeepAlive = false;
                            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                        }
                        else
                        {
                            // The response code is the key into the error string resources, and
                            // the view's ToString text is passed as the first argument.
                            RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                        }
                    },
                () =>
                    {
                        // This runs once the response stream completes, after either outcome; the
                        // observer may be null, so it is checked first.
                        if (DefaultCommandCompletedObserver != null)
                        {
                            DefaultCommandCompletedObserver.OnCompleted();
                        }
                    }
            );
        }
    }
}
