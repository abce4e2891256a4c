/*
 * Contract for the application shell: the selected module, navigation by item name, pending tasks
 * found by context and subject objects, use cases opened with an optional query and callback,
 * error display, shortcut keys, and logout and lock timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IWorkspaceService
    {
        IModuleNavigationItem SelectedModule { get; }

        /// <summary>
        /// loadPrimaryUseCase defaults to false.
        /// </summary>
        void SelectNavigationItem(string navigationItem, bool loadPrimaryUseCase = false);
        void AddPendingTask(PendingTaskNavigationItem item);
        void OpenPendingTask(object context, object subject, Action<NavigationResult> navigationCallback);
        /// <summary>
        /// This returns an IEnumerable that may be lazy, so materialize it before iterating twice
        /// or while adding pending tasks.
        /// </summary>
        IEnumerable<PendingTaskNavigationItem> GetPendingTask(object context, object subject);
        void OpenApplicationUseCase(string usecaseUri, UriQuery query = null, Action<NavigationResult> navigationCallback = null);
        void ShowError(string title, string content);        
        void HandleShortcutKeys(KeyEventArgs args);       
        void ResetLogoutTimer();
        void ResetLockTimer();        
    }
}
