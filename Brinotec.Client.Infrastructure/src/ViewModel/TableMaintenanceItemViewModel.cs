/*
 * Base for table maintenance item screens. It loads data through the DataAwareViewModel strategy
 * on first activation, reloads with RefreshCache set whenever a TableMaintenanceItemChangedEvent
 * arrives, and leaves division changes to the subclass. The instance is reused as the target of
 * every navigation to its view. Event subscriptions are made once, on the first OnNavigatedTo.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Reactive.Linq;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public abstract class TableMaintenanceItemViewModel : DataAwareViewModel
    {
        [Import]
        public IConfigurationWorkspaceService ConfigurationWorkspaceService { get; set; }

        public ICommand CloseCommand { get; private set; }

        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        public int PageSize { get; set; }

        private bool _eventsSubscribed;

        public TableMaintenanceItemViewModel()
        {
            PageSize = 20;
            CloseCommand = new DelegateCommand(OnClose);

            DataLoadCommand = new DelegateCommand<DataLoadParameters>(ExecuteLoadCommand);

            // RefreshOption stays Manual, so plain reactivation does not reload; reloads come from
            // item-changed events.
            LoadStrategy = new DataLoadStrategy
            {
                InitializeOption = DataInitializeOptions.InitializeWhenActivated,
                DataLoadCommand = DataLoadCommand,
            };
        }

        protected virtual void ExecuteLoadCommand(DataLoadParameters loadParams)
        {

        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for any navigation request to its
            // view instead of creating a new one.
            return true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Subscribed on the first navigation only. The item-changed handler runs on the UI thread
            // because it executes the load command.
            if (!_eventsSubscribed)
            {
                _eventsSubscribed = true;
                EventAggregator.Subscribe<TableMaintenanceItemChangedEvent>(OnTableMaintenanceItemChanged, ThreadOption.UIThread);
                EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
            }
            base.OnNavigatedTo(navigationContext);
        }

        public virtual void OnTableMaintenanceItemChanged(TableMaintenanceItemChangedEvent args)
        {
            // Runs without checking CanExecute and whether or not the view is active. The reload
            // is marked RefreshCache true and has no completion callback.
            DataLoadCommand.Execute(new DataLoadParameters
            {
                RefreshCache = true,
            });
        }

        public abstract void OnDivisionChanged(DivisionChangedEvent args);

        protected virtual void LoadData()
        { }

        protected virtual void OnClose()
        {
            // Cleared before GoBack so the view is not kept once navigation leaves it.
            KeepAlive = false;
            GoBack();
        }
    }
}
