/*
 * View model for the lock screen, which asks for a verify code before the locked session
 * continues. Key-release commands copy the code from the password box and toggle
 * AuthenticationFailed and LoginEnabled. Enter then runs the default validating command, which
 * checks the code through SecurityService. On success the popup closes, the lock timer is reset
 * and LockViewDisabledEvent is published; on failure an error is shown.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;

namespace Brinotec.Client.Infrastructure.LockScreen
{
    /// <summary>
    /// NonShared means every MEF import gets a new instance with its own code and flags.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LockViewModel: PopupValidatingViewModel
    {
        public LockViewModel()
        {
            // Starts as failed so that Enter on the grid is ignored until a non-blank code is
            // typed.
            AuthenticationFailed = true; 
            GridKeyReleasedCommand = new DelegateCommand<KeyEventArgs>(OnGridKeyReleased);
            VerifyCodeBoxKeyReleasedCommand = new DelegateCommand<KeyEventArgs>(OnVerifyCodeBoxKeyReleased);
        }

        [Import]
        public ISecurityService SecurityService {get;set;}

        private const string InvalidCredentials = "Invalid Access Code or Verify Code";
        private bool loginEnabled;
        
        public bool LoginEnabled
        {
            get
            {
                return loginEnabled;
            }
            set
            {
                // The update is queued with BeginInvoke, so reading LoginEnabled right after
                // setting it still returns the old value. The same value also becomes
                // DefaultCommandCanExecuteInitialValue.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                              {
                                                                  DefaultCommandCanExecuteInitialValue = loginEnabled = value;
                                                                  RaisePropertyChanged(()=>LoginEnabled);
                                                              });
            }
        }

        private bool authenticationFailed;
        public bool AuthenticationFailed
        {
            get
            {
                return authenticationFailed;
            }
            set
            {
                // Queued on the dispatcher like LoginEnabled, so the value changes only after the
                // call returns.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    authenticationFailed = value;
                    RaisePropertyChanged(() => AuthenticationFailed);
                });
            }
        }

        public string LockMessage
        {
            get
            {
                return string.Format("The session is locked by {0}", AppContext.CurrentUser.Name);
            }
        }
        private string loginMessage;

        public string LoginMessage
        {
            get
            {
                return loginMessage;
            }
            set
            {
                loginMessage = value;
                RaisePropertyChanged(()=>LoginMessage);
            }
        }

        public string AuthenticatingMessage
        {
            get
            {
                return "Verifying credentials ...";
            }
        }

        private string verifyCode;
        public string VerifyCode
        {
            get
            {
                return verifyCode;
            }
            set
            {
                verifyCode = value;
                RaisePropertyChanged(() => VerifyCode);
            }
        }

        public string DataBaseName
        {
            get
            {
                return AppContext.LoggedInFacility.Name;
            }
        }

        public ICommand GridKeyReleasedCommand { get; set; }
        public ICommand AccessCodeBoxKeyReleasedCommand { get; set; }
        public ICommand VerifyCodeBoxKeyReleasedCommand { get; set; }


        /// <summary>
        /// Acts only on Enter, and only if the last check did not fail. It disables login, runs the
        /// default validating command if that can execute, and marks the key as handled.
        /// </summary>
        private void OnGridKeyReleased(KeyEventArgs e)
        {
            if (AuthenticationFailed)
            {
                return;
            }
            if (e.Key != Key.Enter)
                return;
            LoginEnabled = false;
            if (DefaultValidatingCommand.CanExecute(null))
                DefaultValidatingCommand.Execute(null);
            e.Handled = true;
        }
        private void OnVerifyCodeBoxKeyReleased(KeyEventArgs e)
        {
            // Requires the event to come from a PasswordBox, and reads it on every key release. A
            // blank code marks the attempt failed and disables login.
            VerifyCode = ((System.Windows.Controls.PasswordBox)e.OriginalSource).Password;
            var incomplete = string.IsNullOrWhiteSpace(VerifyCode);
            AuthenticationFailed = incomplete;
            LoginEnabled = !incomplete;
        }
        private bool isLoginCommandExecuted;

        public bool IsLoginCommandExecuted
        {
            get
            {
                return isLoginCommandExecuted;
            }
            set
            {
                if (isLoginCommandExecuted == value)
                    return;
                isLoginCommandExecuted = value;
                RaisePropertyChanged(() => IsLoginCommandExecuted);
            }
        }


        /// <summary>
        /// These two updates are queued before the verification closure below, so they take effect
        /// before it runs.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            IsBusy = true;
            AuthenticationFailed = false;
            LoginEnabled = false;
            var isValid = Validate();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // The non-short-circuit OR proceeds when either the code is non-blank or
                // validation passes.
                if (!string.IsNullOrWhiteSpace(VerifyCode) | isValid)
                {
                    var authenticated = SecurityService.Verify(VerifyCode);
                    if (authenticated)
                    {
                        // On success the popup is closed first, then the workspace lock timer is
                        // reset, then subscribers are told the lock view is gone.
                        AuthenticationFailed = false;
                        PopupUseCaseService.CloseChildUseCase(this);
                        WorkspaceService.ResetLockTimer();
                        EventAggregator.Publish(new LockViewDisabledEvent());
                    }
                    else
                    {
                        // On rejection the error is shown, login is re-enabled, the completion
                        // observer is signalled and focus is requested back so the user can retry.
                        AuthenticationFailed = true;
                        LoginMessage = InvalidCredentials;
                        LoginEnabled = true;
                        DefaultCommandCompletedObserver.OnCompleted();
                        SetDefaultFocus = true;
                    }
                }
                else 
                {
                    // This path does not call SecurityService; it only shows the error and
                    // re-enables login.
                    LoginMessage = InvalidCredentials;
                    AuthenticationFailed = true;
                    LoginEnabled = true;
                }
            });
        }
    }
}
