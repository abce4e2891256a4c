/*
 * Base for Prism region view models that keeps track of its place in navigation. The first
 * OnNavigatedTo captures the region and its journal and calls Initialize, and later visits to the
 * same instance call Revisit. Each navigation also records PageURI, which OnViewActivated reports
 * to analytics together with the current division. Cancel and the GoBack/GoForward helpers work
 * through the captured journal. KeepAlive tells the region whether to keep the view once it is
 * deactivated.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using NLog;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Analytics;

    public abstract partial class NavigationAwareViewModel : ViewModelBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly Logger logger;

        protected IRegion ParentRegion { get; set; }

        private bool keepAlive = true;

        protected NavigationAwareViewModel()
        {
            this.logger = LogManager.GetCurrentClassLogger();
            // Bound to the virtual Execute and CanExecute methods, so overrides in derived classes
            // take effect without rewiring the command.
            this.CancelCommand = new DelegateCommand(this.ExecuteCancelCommand, this.CanExecuteCancelCommand);
        }

        #region Command CanExecute implementations 

        protected virtual bool CanExecuteCancelCommand()
        {
            return true;
        }

        #endregion

        #region Command Execution implementations

        protected virtual void ExecuteCancelCommand()
        {
            // Cleared before navigating back so the region discards this view instead of keeping
            // it alive.
            KeepAlive = false;
            GoBack();
        }

        #endregion

        protected IRegionNavigationJournal NavigationJournal { get; set; } 

        #region Implemented Interfaces

        #region INavigationAware

        /// <summary>
        /// determines if the navigation context matches the view model make up
        /// </summary>
        /// <returns>
        /// false
        /// </returns>
        /// <param name="navigationContext"></param>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false means Prism never reuses this instance for a matching URI and
            // creates a new view instead. Derived classes override this to allow reuse.
            return false;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Runs on every navigation, before the first-visit check.
            GetPageUri(navigationContext);

            // A null journal marks the first navigation to this instance. Initialize therefore
            // runs once, and Revisit handles every later arrival.
            if (this.NavigationJournal == null)
            {
                this.NavigationJournal = navigationContext.NavigationService.Journal;
                this.ParentRegion = navigationContext.NavigationService.Region;
                Initialize(navigationContext);
            }
            else
            {
                Revisit(navigationContext);
            }
        }

        public virtual bool TrackPageView()
        {
            return true;
        }

        public string PageURI { get; set; }

        /// <summary>
        /// Keeps the part before any query string and adds a leading slash. For example,
        /// "PatientSummary?PatientId=7" becomes "/PatientSummary".
        /// </summary>
        public virtual void GetPageUri(NavigationContext navigationContext)
        {
            var args = navigationContext.Uri.ToString();
            var urireplaced = args.Split(new[] { '?' }, StringSplitOptions.RemoveEmptyEntries);

            PageURI = "/" + urireplaced[0];
        }

        #endregion

        #region IViewLifetcycleAware

        public virtual void OnViewInitialized(int elapsed)
        {
        }

        public virtual void OnViewActivated()
        {
            if (TrackPageView())
            {
                AnalyticsTracker analytics = new AnalyticsTracker();
                // 0 is sent as the facility when no division is selected.
                long currFacility = (AppContext.CurrentDivision != null) ? AppContext.CurrentDivision.ID : 0;
                analytics.TrackPage(PageURI, currFacility);
            }
        }
        #endregion

        #region view model specific

        /// <summary>
        /// called when the view model is created to allow inane subscription or settings for view routing.
        /// </summary>
        /// <param name="navigationContext">
        /// The navigation context.
        /// </param>
        public virtual void Initialize(NavigationContext navigationContext)
        {
        }

        public virtual void Revisit(NavigationContext navigationContext)
        {
        }

        #endregion

        #region IRegionMemberLifetime Members

        protected virtual void GoForward()
        {
            if (NavigationJournal != null && NavigationJournal.CanGoForward)
            {
                // Queued on the dispatcher so the journal moves after the current call returns,
                // not in the middle of it.
                Deployment.Current.Dispatcher.BeginInvoke(
                    () =>
                    {
                        this.NavigationJournal.GoForward();
                    });
            }
        }

        /// <summary>
        /// Returns the region to the previous view of its journal, queued on the dispatcher like
        /// GoForward; with nothing to go back to it does nothing.
        /// </summary>
        protected virtual void GoBack()
        {
            if (NavigationJournal != null && NavigationJournal.CanGoBack)
            {
                Deployment.Current.Dispatcher.BeginInvoke(
                    () =>
                    {
                        this.NavigationJournal.GoBack();
                    });
            }
        }

        /// <summary>
        /// Default true. Prism reads it through IRegionMemberLifetime, and false lets the region
        /// remove the view when it is deactivated.
        /// </summary>
        public bool KeepAlive
        {
            get { return this.keepAlive; }
            protected set { this.keepAlive = value; }
        }

        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets the cancel command which will exit the view to the back stack
        /// </summary>
        public ICommand CancelCommand { get; set; }

        #endregion
    }
}
