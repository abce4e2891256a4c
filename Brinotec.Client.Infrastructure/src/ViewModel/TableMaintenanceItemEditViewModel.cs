/*
 * Edit view model that asks the user before navigating away from a kept-alive screen with unsaved
 * changes. ConfirmNavigationRequest stores Prism's continuation callback and raises
 * ConfirmationRequest. OnContinuationConfirmation then answers that callback, allowing navigation
 * only when the user confirmed.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Services;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public abstract class TableMaintenanceItemEditViewModel : EditViewModel
    {
        [Import]
        public IConfigurationWorkspaceService ConfigurationWorkspaceService { get; set; }


        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            if (KeepAlive && IsDirty)
            {
                ContinuationCallback = continuationCallback;
                ConfirmationRequest.Raise(ConfirmationItem, OnContinuationConfirmation);
            }
            else
            {
                // With nothing to confirm, navigation proceeds at once and the view is not kept
                // alive.
                KeepAlive = false;
                continuationCallback(true);
            }
        }

        protected virtual void OnContinuationConfirmation(Confirmation conf)
        {
            if (conf.Confirmed)
            {
                // KeepAlive is cleared before continuing, so the confirmed screen is discarded.
                KeepAlive = false;
                ContinuationCallback(true);
            }
            else
            {
                ContinuationCallback(false);
            }
        }
    }
}
