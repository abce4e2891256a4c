/*
 * Runs a view model's data load command when its view becomes active. A DataLoadStrategy says
 * whether to load on activation, load as soon as possible, or reload each time the view is
 * reactivated. Setting IsActive to true raises IsActiveChanged and then starts a short timer. When
 * the timer fires, the model's state at that moment picks the branch, so a view that was
 * deactivated in the meantime is loaded only if the strategy asks for immediate initialization.
 * The dataInitialized flag lets the initial load happen once per instance; later activations may
 * refresh with RefreshCache set.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using NLog;
using Brinotec.Client.Infrastructure.Util;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    /// <summary>
    /// Argument passed to a DataLoadCommand. The initial load sends RefreshCache false with an
    /// OnCompleted callback that reports load time. A refresh on activation sends RefreshCache true
    /// with no callback.
    /// </summary>
    public class DataLoadParameters
    {
        /// <summary>
        /// Callback action when the async load has completed successfully
        /// </summary>
        public Action OnCompleted { get; set; }

        public bool RefreshCache { get; set; }
    }

    public class DataLoadStrategy
    {
        /// <summary>
        /// These defaults make a strategy inert: with both options Manual, ProcessDataLoadStrategy
        /// returns without scheduling anything.
        /// </summary>
        public DataLoadStrategy()
        {
            InitializeOption = DataInitializeOptions.Manual;
            RefreshOption = DataRefreshOptions.Manual;
            RefreshInterval = TimeSpan.Zero;
        }

        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        public DataInitializeOptions InitializeOption { get; set; }

        public DataRefreshOptions RefreshOption { get; set; }

        public TimeSpan RefreshInterval { get; set; }
    }


    public abstract class DataAwareViewModel : NavigationAwareViewModel, IActiveAware
    {
        /// <summary>
        /// A null strategy, or one with no DataLoadCommand, disables automatic loading.
        /// </summary>
        public DataLoadStrategy LoadStrategy { get; set; }

        private readonly Logger logger;

        protected DataAwareViewModel()
        {
            logger = NLog.LogManager.GetCurrentClassLogger();
        }

        #region IActiveAware

        private bool isActive;

        public bool IsActive
        {
            get 
            {
                return isActive; 
            }
            set
            {
                // Only real transitions count, so setting IsActive to its current value neither
                // raises IsActiveChanged nor schedules another load.
                if (isActive != value)
                {
                    isActive = value;

                    if (IsActiveChanged != null)
                    {
                        IsActiveChanged(this, new EventArgs());
                    }

                    // When view is activated (tab focus shift), loadOptions determine how we refresh the view and / or data
                    if (isActive)
                    {
                        ProcessDataLoadStrategy();
                    }
                }
            }
        }

        /// <summary>
        /// Set just before the initial load command executes, not when it finishes, so a second
        /// activation during a slow load goes to the refresh branch instead of loading again.
        /// </summary>
        private bool dataInitialized;

        private void ProcessDataLoadStrategy()
        {
            if (LoadStrategy == null || LoadStrategy.DataLoadCommand == null)
                return;
            if (LoadStrategy.InitializeOption == DataInitializeOptions.Manual && LoadStrategy.RefreshOption == DataRefreshOptions.Manual)
                return;

            // Waits 0.12 seconds before deciding; IsActive is read again when the timer fires
            // rather than captured now.
            var timerParam = TimeSpan.FromSeconds(0.12);


            Observable.Timer(timerParam)
                .Subscribe(x =>
                    {
                        var testString = this.ToString();
                        if (this.IsActive)
                        {
                            // The refresh branch below is reached only after this method has
                            // itself started an initial load, since nothing else here sets
                            // dataInitialized.
                            if (!dataInitialized)
                            {
                                if ((LoadStrategy.InitializeOption == DataInitializeOptions.InitializeWhenActivated ||
                                     LoadStrategy.InitializeOption == DataInitializeOptions.InitializeImmediately) &&
                                    LoadStrategy.DataLoadCommand.CanExecute(null))
                                {
                                    dataInitialized = true;
                                    // The stopwatch times from executing the command to the
                                    // OnCompleted callback; OnViewInitialized receives the elapsed
                                    // milliseconds only if the command's handler invokes
                                    // OnCompleted.
                                    Brinotec.Client.Infrastructure.Util.Stopwatch pageLoadSw = Stopwatch.StartNew();
                                    LoadStrategy.DataLoadCommand.Execute(new DataLoadParameters
                                    {
                                        RefreshCache = false,
                                        OnCompleted = () =>
                                            {
                                                pageLoadSw.Stop();
                                                this.OnViewInitialized(pageLoadSw.ElapsedMilliseconds);
                                            },
                                    });
                                }
                            }
                            else
                            {
                                if (LoadStrategy.RefreshOption == DataRefreshOptions.RefreshOnActivate)
                                {
                                    if (LoadStrategy.DataLoadCommand.CanExecute(null))
                                    {
                                        LoadStrategy.DataLoadCommand.Execute(new DataLoadParameters
                                        {
                                            RefreshCache = true,
                                        });
                                    }
                                }
                            }

                            // Under Rx's default scheduler the timer callback does not run on the
                            // UI thread, so OnViewActivated is marshalled through the dispatcher.
                            // It runs on every active firing, whichever load branch was taken.
                            Deployment.Current.Dispatcher.BeginInvoke(() => this.OnViewActivated());
                        }
                        else
                        {
                            // Reached when the view was deactivated within the delay. Only
                            // InitializeImmediately loads here, and OnViewActivated is not called.
                            if (!dataInitialized)
                            {
                                if (LoadStrategy.InitializeOption == DataInitializeOptions.InitializeImmediately &&
                                    LoadStrategy.DataLoadCommand.CanExecute(null))
                                {
                                    dataInitialized = true;
                                    Brinotec.Client.Infrastructure.Util.Stopwatch pageLoadSw = Stopwatch.StartNew();
                                    LoadStrategy.DataLoadCommand.Execute(new DataLoadParameters
                                    {
                                        RefreshCache = false,
                                        OnCompleted = () =>
                                        {
                                            pageLoadSw.Stop();
                                            this.OnViewInitialized(pageLoadSw.ElapsedMilliseconds);
                                        },
                                    });
                                }
                            }
                        }
                    });
        }

        public event EventHandler IsActiveChanged;

        #endregion IActiveAware
    }
}
