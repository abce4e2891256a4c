/*
 * Backs the popup where a user changes their verify code. The code setters re-run the validator on
 * each change. Each key release in the confirmation box copies its password into ConfirmVerifyCode
 * and sets LoginEnabled only once all four codes are non-blank. The default command stops on
 * invalid or mismatched input, then calls SecurityService.ModifyVerifyCode and closes the popup on
 * a reply of "1"; any other reply becomes ValidationMessage. The mismatch, error and reply paths
 * signal DefaultCommandCompletedObserver when they end.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FluentValidation;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Security.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so every popup starts with empty codes.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ModifyVerifyCodeViewModel : PopupValidatingViewModel
    {
        #region Fields
     
        private bool loginEnabled;
        private string accessCode;
        private string verifyCode;
        private string confirmverifyCode;
        private string oldverifyCode;
        private string facilityId;
        private string validationMessage;
        private bool validationFailed;

        #endregion

        #region Constructors

        public ModifyVerifyCodeViewModel()
        {
            Validator = new ModifyVerifyCodeViewModelValidator();
            ValidationFailed = false;
            VerifyCodeBoxKeyReleasedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<KeyEventArgs>(OnVerifyCodeBoxKeyReleased);
        }

        #endregion

        #region MEF Import

        [Import]
        public ISecurityService SecurityService { get; set; }

        #endregion

        #region Properties

        public ICommand VerifyCodeBoxKeyReleasedCommand { get; set; }

        private void OnVerifyCodeBoxKeyReleased(KeyEventArgs e)
        {
            // The event source must be a PasswordBox; its Password is read on each key release, so
            // ConfirmVerifyCode follows the box as the user types.
            ConfirmVerifyCode = ((PasswordBox)e.OriginalSource).Password;
            // Whitespace-only codes count as blank.
            var anyCodeBlank = string.IsNullOrWhiteSpace(VerifyCode) || string.IsNullOrWhiteSpace(AccessCode) || string.IsNullOrWhiteSpace(OldVerifyCode) || string.IsNullOrWhiteSpace(ConfirmVerifyCode);
            LoginEnabled = !anyCodeBlank;
        }

        public bool LoginEnabled
        {
            get { return loginEnabled; }
            set
            {
                loginEnabled = value;
                RaisePropertyChanged(() => this.LoginEnabled);
            }
        }

        public string AccessCode
        {
            get { return accessCode; }
            set
            {
                accessCode = value;
                RaisePropertyChanged(() => this.AccessCode);
                // Each code setter revalidates the whole view model, not just this property.
                Validate();
            }
        }

        public string VerifyCode
        {
            get { return verifyCode; }
            set
            {
                verifyCode = value;
                RaisePropertyChanged(() => this.VerifyCode);
                Validate();
            }
        }

        public string ConfirmVerifyCode
        {
            get { return confirmverifyCode; }
            set
            {
                confirmverifyCode = value;
                RaisePropertyChanged(() => this.ConfirmVerifyCode);
                Validate();
            }
        }

        public string OldVerifyCode
        {
            get { return oldverifyCode; }
            set
            {
                oldverifyCode = value;
                RaisePropertyChanged(() => this.OldVerifyCode);
                Validate();
            }
        }

        public string FacilityId
        {
            get { return facilityId; }
            set
            {
                facilityId = value;
                RaisePropertyChanged(() => this.FacilityId);
            }
        }

        public string ValidationMessage
        {
            get { return validationMessage; }
            set
            {
                validationMessage = value;
                RaisePropertyChanged(() => this.ValidationMessage);
            }
        }

        public bool ValidationFailed
        {
            get { return validationFailed; }
            set
            {
                validationFailed = value;
                RaisePropertyChanged(() => this.ValidationFailed);
            }
        }

        #endregion

        #region Overloads

        public override void Initialize(params object[] args)
        {
            // With no arguments FacilityId stays null and dirty tracking never starts, so
            // ExecuteDefaultCommand will return early.
            if (args.Length == 0)
                return;
            // The first argument is taken as the facility id through ToString.
            FacilityId = args[0].ToString();
            BeginDirtyTracking();
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            var isValid = Validate();

            // This path returns without signalling completion; OldVerifyCode is not tested here,
            // but the validator requires it, so isValid covers it.
            if ((string.IsNullOrWhiteSpace(AccessCode) || string.IsNullOrWhiteSpace(VerifyCode) || FacilityId == null ) || !isValid) return;
            // The comparison is ordinal and case-sensitive, so "abc" against "ABC" is rejected as
            // a mismatch even though hashing upper-cases codes.
            if (VerifyCode != ConfirmVerifyCode)
            {
                // The message and completion are posted to the dispatcher, so the bound properties
                // change on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ValidationFailed = true;
                    ValidationMessage = "'Confirm Verify Code' must be the same as 'Verify Code'";
                    DefaultCommandCompletedObserver.OnCompleted();
                });
                return;
            }
            var result = SecurityService.ModifyVerifyCode(AccessCode, OldVerifyCode, VerifyCode, FacilityId);
            string returnResult = null;
            // A failed post only completes the command, leaving ValidationMessage as it was.
            result.Subscribe(x =>
            {
                returnResult = x;
            }, error => DefaultCommandCompletedObserver.OnCompleted(), () =>
            {
                if (!string.IsNullOrEmpty(returnResult) && returnResult == "1")
                {
                    ValidationFailed = false;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        PopupUseCaseService.CloseChildUseCase(this);
                    });
                }
                else
                {
                    ValidationFailed = true;
                    if (string.IsNullOrEmpty(returnResult))
                    {
                        ValidationMessage = "Unable to Modify Verify Code.";
                    }
                    else
                    {
                        // A reply such as "0^Code too short" shows "Code too short"; a reply
                        // without '^' keeps the previous message.
                        var validationResults = returnResult.Split('^');
                        if (validationResults.Length > 1)
                            ValidationMessage = validationResults[1];
                    }
                }
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        protected override void ExecuteCancelCommand()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }


   
        #endregion

    }
}
