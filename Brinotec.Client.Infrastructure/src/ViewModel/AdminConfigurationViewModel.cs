/*
 * Backs an admin screen with two commands: one asks the data service for ClearCache and stores the
 * returned text in Return while IsBusy is set, the other opens the setup checks page in a new
 * browser window. The view gets an instance through MEF. Initialize, given a Prism
 * NavigationContext, seeds the notifications list and subscribes to division changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Browser;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Constants;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;


namespace Brinotec.Client.Infrastructure.ViewModel
{
    [Export]
    public class AdminConfigurationViewModel : NavigationAwareViewModel
    {
        public AdminConfigurationViewModel()
        {
            ClearServerCacheCommand = new DelegateCommand(OnClearServerCacheCommand);
            RunChecksCommand = new DelegateCommand(OnRunChecksCommand);
            // Created here so the Add in Initialize never runs against a null list.
            AdminRecordNotifications = new List<string>();
        }
        private List<string> adminRecordNotifications;
        public List<string> AdminRecordNotifications
        {
            get { 
                return adminRecordNotifications; 
            }
            set
            {
                // Only assigning a new list raises the change notification; List<string> itself
                // reports no Add or Remove to bindings.
                this.adminRecordNotifications = value;
                this.RaisePropertyChanged(() => this.AdminRecordNotifications);
            }
        }
        public string Return { get; set; }

        public DelegateCommand ClearServerCacheCommand
        {
            get;
            private set;
        }
        public DelegateCommand RunChecksCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets the busy flag for the life of the request. It is cleared in the completion
        /// handler and in the error handler.
        /// </summary>
        private void OnClearServerCacheCommand()
        {
            IsBusy = true;

            DataQueryService.GetData<string, string>("ClearCache", "")
                .Subscribe(res =>
                {
                    // Return is a plain auto-property, so a new value raises no change
                    // notification.
                    Return = res;
                }, ex =>
                {
                    IsBusy = false;
                }, () =>
                {
                    IsBusy = false;
                });
        }
        private void OnRunChecksCommand()
        {
            // The _blank target opens a new window instead of navigating the current page, so the
            // running application stays loaded.
            HtmlPage.Window.Navigate(new Uri(AppContext.BaseUri + "web/setupchecks"), "_blank");
        }
        
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }

        public override bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this existing instance for every navigation to the
            // view instead of creating a new one.
            return true;
        }

        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Each run of Initialize adds another entry and another subscription.
            AdminRecordNotifications.Add("1");
            EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
        }
        public void OnDivisionChanged(DivisionChangedEvent args)
        {
            //Called when the division is changed
        }
    }
}
