/*
 * Popup that checks an electronic signature. The default command passes the entered text to the
 * security service and keeps the last boolean the service reports. On completion it either closes
 * the popup or shows an invalid-signature error; a service error instead shows that error's
 * message. Cancel closes the popup without any check.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Security.ViewModels
{
    /// <summary>
    /// MEF creates a new instance for each import.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VerifyESignatureViewModel : PopupValidatingViewModel
    {
        #region Fields

        private string title;
        private string eSignature;

        #endregion

        #region Constructors

        public VerifyESignatureViewModel()
        {
            Title = "Verify E-Signature";
        }

        #endregion

        #region MEF Import

        /// <summary>
        /// Set by MEF composition; the default command uses it, so it must be imported before the
        /// command runs.
        /// </summary>
        [Import]
        public ISecurityService SecurityService { get; set; }

        #endregion

        #region Properties

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => this.Title);
            }
        }
        /// <summary>
        /// Holds the text the user enters; this value is what VerifyESignature receives.
        /// </summary>
        public string ESignatures
        {
            get { return eSignature; }
            set
            {
                eSignature = value;
                RaisePropertyChanged(() => this.ESignatures);
            }
        }

        #endregion

        #region Overloads
        protected override void ExecuteCancelCommand()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }

        protected override void ExecuteDefaultCommand(object obj)
        {

            // Busy is cleared on completion or on error.
            IsBusy = true;
            
            // The old error is cleared on the UI thread before the new check.
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => EntityError = null);

            var result = SecurityService.VerifyESignature(ESignatures);
            // If the service completes without pushing a value, this stays false and the signature
            // is reported invalid.
            bool returnResult=false;
            result.Subscribe(res => { returnResult = res; }, error =>
            {
                // On error the completion branch does not run, so the busy flag, the message and
                // the command completion are all handled here.
                IsBusy = false;
                EntityError = error.Message;
                DefaultCommandCompletedObserver.OnCompleted();
            }, () =>
            {
                IsBusy = false;

                // A valid signature closes the popup; otherwise the error is shown and the popup
                // stays open.
                if (returnResult)
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        PopupUseCaseService.CloseChildUseCase(this);
                    });
                else
                    EntityError = "Invalid Electronic Signature.";
                // Completion is signalled after either outcome so the command can run again.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }
        #endregion
    }
}
