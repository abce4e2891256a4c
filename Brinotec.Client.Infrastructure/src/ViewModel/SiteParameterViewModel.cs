/*
 * Base for site parameter screens that load data through the DataAwareViewModel strategy on first
 * activation and react to division changes. Subclasses override ExecuteLoadCommand to fetch data
 * and must implement OnDivisionChanged. Closing drops KeepAlive and navigates back.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public abstract class SiteParameterViewModel : DataAwareViewModel
    {
        public ICommand CloseCommand { get; private set; }

        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        public int PageSize { get; set; }

        public SiteParameterViewModel()
        {
            PageSize = 20;
            CloseCommand = new DelegateCommand(OnClose);
            DataLoadCommand = new DelegateCommand<DataLoadParameters>(ExecuteLoadCommand);
            // Only the initial load on activation is configured. RefreshOption stays Manual, so
            // reactivation does not reload.
            LoadStrategy = new DataLoadStrategy
            {
                InitializeOption = DataInitializeOptions.InitializeWhenActivated,
                DataLoadCommand = DataLoadCommand,
            };
        }

        protected virtual void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Division change events reach the subclass's OnDivisionChanged from this subscription
            // onward.
            EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
        }

        public abstract void OnDivisionChanged(DivisionChangedEvent args);

        protected virtual void OnClose()
        {
            // Cleared before GoBack so the view is not kept once navigation leaves it.
            KeepAlive = false;
            GoBack();
        }
    }
}
