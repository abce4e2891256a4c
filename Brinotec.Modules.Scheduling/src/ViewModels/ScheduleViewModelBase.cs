/*
 * Wires a load command into a data-load strategy covering the data context and child regions, and
 * routes each load to an overridable hook that does nothing here; MEF supplies the scheduler state
 * and popup service.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.Scheduling.Model;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public class ScheduleViewModelBase : DataAwareViewModel
    {
        public const string ClinicLocationTypeId = "1";

        private SchedulerStateViewModel state;

        public ScheduleViewModelBase()
        {
            DataLoadCommand =
                   new DelegateCommand<DataLoadParameters>(ExecuteLoadCommand);

            // The command is created first because the initializer copies its current value;
            // reversing them would leave the strategy with null.
            LoadStrategy = new DataLoadStrategy
            {
                InitializeOption = DataInitializeOptions.DataContextAndChildRegions,
                DataLoadCommand = DataLoadCommand
            };
        }

        [Import]
        public SchedulerStateViewModel State
        {
            get
            {
                return state;
            }
            set
            {
                // Initialize runs on each assigned instance before it is stored; a null value
                // would throw here.
                value.Initialize();
                state = value;
            }
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for any navigation request.
            return true;
        }

        public override bool TrackPageView()
        {
            return false;
        }

        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }

        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        protected virtual void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
        }

    }
}
