/*
 * Backs the VerifyESignatureView dialog. The class holds the imported security service, a
 * validator with no rules, and dirty-state tracking turned off. Its command linkage enables the
 * default and cancel commands once IsDirty becomes true.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using FluentValidation;
using Brinotec.Infrastructure.Constants;
using System;

namespace Brinotec.Security.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so each dialog starts with fresh
    /// state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class VerifyESignatureViewModel : EditViewModel
    {

        [Import]
        public ISecurityService SecurityService
        {
            get;
            set;
        }

        public VerifyESignatureViewModel()
        {
            Validator = new VerifyESignatureViewModelValidator();
            dirtyStateTrackingEnabled = false;
        }

        public override bool TrackPageView()
        {
            return false;
        }

        protected override void InitializeCommandLinkages()
        {

            // Only a true value acts, and a later false leaves both commands enabled, so the first
            // edit enables them for good.
            ObservableForProperty(() => IsDirty).Subscribe(e =>
            {
                if (e)
                {
                    DefaultCommandCanExecuteInitialValue = true;
                    CancelCommandCanExecuteValue = true;
                }
            });
        }
    }

    public class VerifyESignatureViewModelValidator : AbstractValidator<VerifyESignatureViewModel>
    {
        public VerifyESignatureViewModelValidator()
        {
        }
    }
}
