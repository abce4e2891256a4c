/*
 * Backs the dialog for changing a verify code. The class holds the imported security service, a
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
    /// Shared creation means every import, and so every dialog window, gets this same instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class ModifyVerifyCodeViewModel : EditViewModel
    {

        [Import]
        public ISecurityService SecurityService
        {
            get;
            set;
        }

        public ModifyVerifyCodeViewModel()
        {
            Validator = new ModifyVerifyCodeViewModelValidator();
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

    public class ModifyVerifyCodeViewModelValidator : AbstractValidator<ModifyVerifyCodeViewModel>
    {
        public ModifyVerifyCodeViewModelValidator()
        {
        }
    }
}
