// Stand-in for Prism 4's region navigation: NavigationContext, NavigationResult, INavigationAware, IConfirmNavigationRequest,
// IRegionMemberLifetime, the region's navigation service and its journal. Views are found in the region or created by their
// MEF contract name through the service locator.
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Implemented by a view or its view model to take part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// Whether this existing view should be shown for the request instead of a new one.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// Lets the active view or its view model hold a navigation away from it until it calls back with true, or cancel it
    /// with false.
    /// </summary>
    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    /// <summary>
    /// KeepAlive false takes the view out of its region when it is deactivated.
    /// </summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
        {
            this.NavigationService = navigationService;
            this.Uri = uri;
            var text = uri == null ? string.Empty : uri.IsAbsoluteUri ? uri.Query : uri.OriginalString;
            var queryStart = text.IndexOf('?');
            this.Parameters = new UriQuery(queryStart < 0 ? null : text.Substring(queryStart));
            this.RegionManager = navigationService == null || navigationService.Region == null ? null : navigationService.Region.RegionManager;
        }

        public IRegionNavigationService NavigationService { get; private set; }

        public Uri Uri { get; private set; }

        public UriQuery Parameters { get; private set; }

        /// <summary>
        /// The region manager of the target view: its own scope when it was added with one, else its region's manager.
        /// </summary>
        public IRegionManager RegionManager { get; internal set; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            this.Context = context;
            this.Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            this.Context = context;
            this.Error = error;
            this.Result = false;
        }

        public bool? Result { get; private set; }

        public Exception Error { get; private set; }

        public NavigationContext Context { get; private set; }
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        IRegionNavigationJournal Journal { get; }

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, bool createRegionManagerScope);
    }

    /// <summary>
    /// Navigates one region: asks the active views to confirm, lets them know they are left, shows an existing view that
    /// accepts the request or a new one made from the contract name (the URI's path), records the URI in the journal and
    /// tells the target it was navigated to. The callback gets the outcome; errors go to it as NavigationResult.Error.
    /// </summary>
    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly RegionNavigationJournal journal;

        public RegionNavigationService(IRegion region)
        {
            this.Region = region;
            this.journal = new RegionNavigationJournal { NavigationTarget = this };
        }

        public IRegion Region { get; private set; }

        public IRegionNavigationJournal Journal
        {
            get { return this.journal; }
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            this.RequestNavigate(target, navigationCallback, false);
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, bool createRegionManagerScope)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            var completed = false;
            Action<NavigationResult> complete = result =>
            {
                if (completed)
                {
                    return;
                }

                completed = true;
                if (navigationCallback != null)
                {
                    navigationCallback(result);
                }
            };

            var context = new NavigationContext(this, target);
            var confirmations = this.Region.ActiveViews.SelectMany(ViewParts.Of<IConfirmNavigationRequest>).ToArray();
            this.Confirm(context, confirmations, 0, complete, createRegionManagerScope);
        }

        private void Confirm(NavigationContext context, IConfirmNavigationRequest[] confirmations, int index, Action<NavigationResult> complete, bool createRegionManagerScope)
        {
            if (index == confirmations.Length)
            {
                NavigationResult result;
                try
                {
                    this.Navigate(context, createRegionManagerScope);
                    result = new NavigationResult(context, true);
                }
                catch (Exception ex)
                {
                    result = new NavigationResult(context, ex);
                }

                complete(result);
                return;
            }

            try
            {
                confirmations[index].ConfirmNavigationRequest(context, canNavigate =>
                {
                    if (canNavigate)
                    {
                        this.Confirm(context, confirmations, index + 1, complete, createRegionManagerScope);
                    }
                    else
                    {
                        complete(new NavigationResult(context, false));
                    }
                });
            }
            catch (Exception ex)
            {
                complete(new NavigationResult(context, ex));
            }
        }

        private void Navigate(NavigationContext context, bool createRegionManagerScope)
        {
            var contract = ContractName(context.Uri);
            var view = this.Region.Views.FirstOrDefault(v => IsContract(v, contract) && IsTarget(v, context)) ?? CreateView(contract);

            foreach (var activeView in this.Region.ActiveViews.ToList())
            {
                foreach (var aware in ViewParts.Of<INavigationAware>(activeView))
                {
                    aware.OnNavigatedFrom(context);
                }
            }

            if (!this.Region.Views.Contains(view))
            {
                this.Region.Add(view, null, createRegionManagerScope);
            }

            this.Region.Activate(view);

            var region = this.Region as Region;
            context.RegionManager = region != null ? region.RegionManagerOf(view) : this.Region.RegionManager;
            this.journal.RecordNavigation(context.Uri);

            foreach (var aware in ViewParts.Of<INavigationAware>(view))
            {
                aware.OnNavigatedTo(context);
            }
        }

        private static string ContractName(Uri uri)
        {
            var text = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            var queryStart = text.IndexOf('?');
            return (queryStart < 0 ? text : text.Substring(0, queryStart)).Trim('/');
        }

        /// <summary>
        /// A view answers to its class name, its full class name and the contract names it is exported under.
        /// </summary>
        private static bool IsContract(object view, string contract)
        {
            var type = view.GetType();
            return type.Name == contract
                   || type.FullName == contract
                   || type.GetCustomAttributes(typeof(ExportAttribute), true).Cast<ExportAttribute>().Any(e => e.ContractName == contract);
        }

        /// <summary>
        /// An existing view is reused when it (or else its view model) says it is the target; one that does not take part
        /// in navigation is always reused.
        /// </summary>
        private static bool IsTarget(object view, NavigationContext context)
        {
            var aware = ViewParts.Of<INavigationAware>(view).FirstOrDefault();
            return aware == null || aware.IsNavigationTarget(context);
        }

        private static object CreateView(string contract)
        {
            try
            {
                return ServiceLocator.Current.GetInstance<object>(contract);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("No view could be created for the navigation target {0}.", contract), ex);
            }
        }
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        bool CanGoForward { get; }

        void GoBack();

        void GoForward();

        void Clear();
    }

    /// <summary>
    /// The URIs a region was navigated to, with back and forward stacks. Going back or forward navigates the region again.
    /// </summary>
    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly Stack<Uri> backStack = new Stack<Uri>();
        private readonly Stack<Uri> forwardStack = new Stack<Uri>();
        private Uri current;
        private bool isNavigatingInJournal;

        public IRegionNavigationService NavigationTarget { get; set; }

        public bool CanGoBack
        {
            get { return this.backStack.Count > 0; }
        }

        public bool CanGoForward
        {
            get { return this.forwardStack.Count > 0; }
        }

        public void GoBack()
        {
            if (this.CanGoBack)
            {
                this.NavigateInJournal(this.backStack, this.forwardStack);
            }
        }

        public void GoForward()
        {
            if (this.CanGoForward)
            {
                this.NavigateInJournal(this.forwardStack, this.backStack);
            }
        }

        public void Clear()
        {
            this.backStack.Clear();
            this.forwardStack.Clear();
            this.current = null;
        }

        /// <summary>
        /// A new navigation: the current URI goes on the back stack and the forward stack is dropped.
        /// </summary>
        public void RecordNavigation(Uri uri)
        {
            if (this.isNavigatingInJournal)
            {
                return;
            }

            if (this.current != null)
            {
                this.backStack.Push(this.current);
            }

            this.current = uri;
            this.forwardStack.Clear();
        }

        private void NavigateInJournal(Stack<Uri> from, Stack<Uri> to)
        {
            var target = from.Peek();
            this.isNavigatingInJournal = true;
            this.NavigationTarget.RequestNavigate(target, result =>
            {
                this.isNavigatingInJournal = false;
                if (result.Result == true)
                {
                    from.Pop();
                    if (this.current != null)
                    {
                        to.Push(this.current);
                    }

                    this.current = target;
                }
            });
        }
    }
}
