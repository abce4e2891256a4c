/*
 * Keeps the shared State.Wards list in step with the server and decides whether ward filters are
 * shown. The ward list is reloaded on the load command, on a division change and whenever
 * WardConfigurationHub sends a "say" message. Once the ADT state is loaded, this view model's
 * view-mode command is registered with the state's ViewModeChangedCommand, so view-mode changes
 * raised there also reach OnViewModeChanged.
 */
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Adt.Model;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.AspNet.SignalR.Client;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.Adt.Shared.Signals;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    public class AdtFilterViewModel : AdtViewModelBase
    {
        private bool canViewWardFilters;

        [Import]
        public ISignalService SignalService { get; set; }

        public AdtFilterViewModel()
        {
            ViewModeChangedCommand = new DelegateCommand<string>(OnViewModeChanged);
            CanViewWardFilters = true;
        }

        public bool CanViewWardFilters
        {
            get { return this.canViewWardFilters; }
            set
            {
                this.canViewWardFilters = value;
                RaisePropertyChanged(() => CanViewWardFilters);
            }
        }

        public ICommand ViewModeChangedCommand { get; private set; }

        private void OnViewModeChanged(string viewMode)
        {
            AdtViewMode mode;
            // A string that is not an AdtViewMode name leaves CanViewWardFilters as it was.
            if (!Enum.TryParse(viewMode, out mode))
                return;

            // Only IncompleteChart hides the ward filters; every other mode shows them.
            if (mode == AdtViewMode.IncompleteChart)
                CanViewWardFilters = false;
             else
                CanViewWardFilters = true;
        }

        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);


            // Listen for ward config signal
            SignalService.GetProxy("WardConfigurationHub").On<WardConfigurationSignal>("say", a =>
            {
                // Signal callbacks enter LoadWards one at a time, holding this instance's lock.
                lock (this)
                {
                    LoadWards();
                }
            });
        }

        protected override void ExecuteLoadCommand(Client.Infrastructure.ViewModel.DataLoadParameters parameters)
        {
            LoadWards();
        }

        protected override void OnAdtStateLoaded()
        {
            State.ViewModeChangedCommand.RegisterCommand(ViewModeChangedCommand);
        }

        public override void OnDivisionChanged(Client.Infrastructure.Events.DivisionChangedEvent args)
        {
            LoadWards();
        }

        private void LoadWards()
        {
            // Results arrive in batches of up to 500. The first batch replaces the ward list and
            // later batches are appended to it. WardsLoadedCommand runs once,
            // after the stream completes.
            var isFirstBatch = true;
            DataQueryService.GetDataItems<Ward>("Wards", "Search", "~all")
                .Buffered(500)
                .Subscribe(
                    wList =>
                    {
                        // Clearing waits for the first batch, so the old list stays in place until
                        // new data arrives, and an empty result leaves it unchanged.
                        if (isFirstBatch)
                        {
                            State.Wards.Clear();
                            isFirstBatch = false;
                        }
                        // Sorting is per batch: with 600 wards, the first 500 are sorted by name,
                        // and the remaining 100 are sorted among themselves and appended after
                        // them.
                        State.Wards.AddRange(wList.OrderBy(x => x.Name));
                    },
                    () =>
                    {
                        State.WardsLoadedCommand.Execute(null);
                    }
                );
        }
    }
}
