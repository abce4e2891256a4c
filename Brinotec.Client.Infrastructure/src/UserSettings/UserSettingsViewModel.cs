/*
 * Backs the user settings popup, which holds one integrated-mode flag stored through
 * IUserSettingsService under the key IntegratedModeState as a Boolean string. Initialize loads the
 * stored string into IntegratedMode. The validating command writes it back, publishes a
 * UserSettingsChangedEvent carrying the flag and closes the popup. Cancel closes it without
 * saving.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Services;
using System.Windows.Input;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Client.Infrastructure.UserSettings
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserSettingsViewModel : PopupViewModel
    {
        [Import]
        public IUserSettingsService UserSettingsService { get; set; }

        private string title;
        private bool integratedMode;

        public UserSettingsViewModel()
        {
            Title = "User Settings";
            CancelCommand = new DelegateCommand(ExecuteCancel);
            DefaultValidatingCommand = new DelegateCommand(ExecuteDefaultValidatingCommand);
        }

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            // UserSettingsService arrives by MEF import, so this has to run after composition
            // rather than in the constructor; Convert.ToBoolean turns a null string into false, so
            // a missing setting starts off, while text other than True or False throws
            // FormatException.
            var checkValue = UserSettingsService.Get<string>("IntegratedModeState");
            IntegratedMode = Convert.ToBoolean(checkValue);
        }
        
        #region properties

        public string Title
        {
            get { return title; }
            set
            {
                if (value == title) return;
                title = value;
              RaisePropertyChanged(() => Title);
            }
        }

        public bool IntegratedMode
        {
            get { return integratedMode; }
            set 
            {
                // Unlike Title, this raises PropertyChanged even when the value has not changed.
                integratedMode = value;
              RaisePropertyChanged(() => IntegratedMode);
            }
        }

        #endregion

        #region Cancel

        public ICommand CancelCommand { get; set; }

        public void ExecuteCancel()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }
        #endregion

        #region DefaultVaildationCommand

        public ICommand DefaultValidatingCommand { get; set; }

        public void ExecuteDefaultValidatingCommand()
        {
            // Saved before the event is published, so a listener that reads the service gets the
            // new value.
            UserSettingsService.Add<string>("IntegratedModeState", IntegratedMode.ToString());
            EventAggregator.Publish(new UserSettingsChangedEvent { RunInIntegratedMode = IntegratedMode });
            PopupUseCaseService.CloseChildUseCase(this);
        }
        #endregion

    }

        
    }
