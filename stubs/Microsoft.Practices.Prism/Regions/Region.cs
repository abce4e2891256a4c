// Stand-in for Prism 4's regions: IRegion with its Views and ActiveViews, Region, SingleActiveRegion, AllActiveRegion
// and ViewSortHintAttribute. Activation sets IActiveAware.IsActive; a deactivated view whose IRegionMemberLifetime.KeepAlive is
// false leaves the region.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion : INotifyPropertyChanged
    {
        string Name { get; set; }

        /// <summary>
        /// The views in the region, ordered by their ViewSortHint.
        /// </summary>
        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionBehaviorCollection Behaviors { get; }

        /// <summary>
        /// The manager the region is registered with.
        /// </summary>
        IRegionManager RegionManager { get; set; }

        IRegionNavigationService NavigationService { get; }

        IRegionManager Add(object view, string viewName);

        /// <summary>
        /// Adds a view. With createRegionManagerScope the view gets a region manager of its own for the regions inside it,
        /// which is returned; otherwise the region's manager is returned.
        /// </summary>
        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);
    }

    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    /// <summary>
    /// Orders the views of a region by the hint; views without one follow, in the order they were added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            this.Hint = hint;
        }

        public string Hint { get; private set; }
    }

    public class Region : IRegion
    {
        private static readonly ConditionalWeakTable<object, Region> HostingRegions = new ConditionalWeakTable<object, Region>();

        private readonly ViewsCollection views = new ViewsCollection();
        private readonly ViewsCollection activeViews = new ViewsCollection();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();
        private readonly Dictionary<object, IRegionManager> scopedManagers = new Dictionary<object, IRegionManager>();
        private string name;
        private IRegionManager regionManager;
        private IRegionBehaviorCollection behaviors;
        private IRegionNavigationService navigationService;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != null && this.name != value)
                {
                    throw new InvalidOperationException(string.Format("The region name is already set to {0}.", this.name));
                }

                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public IViewsCollection Views
        {
            get { return this.views; }
        }

        public IViewsCollection ActiveViews
        {
            get { return this.activeViews; }
        }

        public IRegionBehaviorCollection Behaviors
        {
            get { return this.behaviors ?? (this.behaviors = new RegionBehaviorCollection(this)); }
        }

        public IRegionManager RegionManager
        {
            get { return this.regionManager; }
            set
            {
                if (this.regionManager != value)
                {
                    this.regionManager = value;
                    this.OnPropertyChanged("RegionManager");
                }
            }
        }

        public IRegionNavigationService NavigationService
        {
            get { return this.navigationService ?? (this.navigationService = new RegionNavigationService(this)); }
        }

        public IRegionManager Add(object view, string viewName)
        {
            return this.Add(view, viewName, false);
        }

        public virtual IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (this.views.Contains(view))
            {
                throw new InvalidOperationException("The view is already in the region " + this.Name + ".");
            }

            if (viewName != null && this.viewNames.ContainsValue(viewName))
            {
                throw new InvalidOperationException(string.Format("The region {0} already has a view named {1}.", this.Name, viewName));
            }

            var manager = this.RegionManager;
            if (createRegionManagerScope)
            {
                manager = manager != null ? manager.CreateRegionManager() : new RegionManager();
                this.scopedManagers[view] = manager;
                var dependencyObject = view as DependencyObject;
                if (dependencyObject != null)
                {
                    Regions.RegionManager.SetRegionManager(dependencyObject, manager);
                }
            }

            if (viewName != null)
            {
                this.viewNames[view] = viewName;
            }

            HostingRegions.Remove(view);
            HostingRegions.Add(view, this);
            this.views.Insert(view, CompareViews);
            return manager;
        }

        public virtual void Remove(object view)
        {
            if (!this.views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region " + this.Name + ".", "view");
            }

            if (this.activeViews.Contains(view))
            {
                this.activeViews.Remove(view);
                SetIsActive(view, false);
            }

            this.views.Remove(view);
            this.viewNames.Remove(view);
            HostingRegions.Remove(view);

            var dependencyObject = view as DependencyObject;
            IRegionManager scoped;
            if (this.scopedManagers.TryGetValue(view, out scoped))
            {
                this.scopedManagers.Remove(view);
                if (dependencyObject != null && Regions.RegionManager.GetRegionManager(dependencyObject) == scoped)
                {
                    dependencyObject.ClearValue(Regions.RegionManager.RegionManagerProperty);
                }
            }
            else if (dependencyObject != null && this.RegionManager != null)
            {
                // The regions inside a view without a scope of its own are in this region's manager: they go with it.
                Regions.RegionManager.RemoveRegionsHostedIn(dependencyObject, this.RegionManager);
            }
        }

        public virtual void Activate(object view)
        {
            if (!this.views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region " + this.Name + ".", "view");
            }

            if (!this.activeViews.Contains(view))
            {
                this.activeViews.Insert(view, (x, y) => this.views.IndexOf(x).CompareTo(this.views.IndexOf(y)));
                SetIsActive(view, true);
            }
        }

        public virtual void Deactivate(object view)
        {
            if (!this.activeViews.Contains(view))
            {
                return;
            }

            this.activeViews.Remove(view);
            SetIsActive(view, false);

            // A view that does not want to be kept leaves the region once it is no longer shown.
            if (ViewParts.Of<IRegionMemberLifetime>(view).Any(l => !l.KeepAlive) && this.views.Contains(view))
            {
                this.Remove(view);
            }
        }

        /// <summary>
        /// The region manager a view works with: its own scope when it was added with one, else the region's manager.
        /// </summary>
        internal IRegionManager RegionManagerOf(object view)
        {
            IRegionManager scoped;
            return this.scopedManagers.TryGetValue(view, out scoped) ? scoped : this.RegionManager;
        }

        /// <summary>
        /// The region that holds the view, if any.
        /// </summary>
        internal static Region HostingRegionOf(object view)
        {
            Region region;
            return HostingRegions.TryGetValue(view, out region) ? region : null;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static void SetIsActive(object view, bool isActive)
        {
            foreach (var activeAware in ViewParts.Of<IActiveAware>(view))
            {
                activeAware.IsActive = isActive;
            }
        }

        private static int CompareViews(object x, object y)
        {
            var xHint = SortHint(x);
            var yHint = SortHint(y);
            if (xHint == null)
            {
                return yHint == null ? 0 : 1;
            }

            return yHint == null ? -1 : string.CompareOrdinal(xHint, yHint);
        }

        private static string SortHint(object view)
        {
            var attribute = view.GetType().GetCustomAttributes(typeof(ViewSortHintAttribute), true).FirstOrDefault() as ViewSortHintAttribute;
            return attribute == null ? null : attribute.Hint;
        }
    }

    /// <summary>
    /// A region that shows one view at a time: activating a view deactivates the others.
    /// </summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var other in this.ActiveViews.Where(v => v != view).ToList())
            {
                this.Deactivate(other);
            }

            base.Activate(view);
        }
    }

    /// <summary>
    /// A region that shows all its views at once: each view is active from the moment it is added.
    /// </summary>
    public class AllActiveRegion : Region
    {
        public override IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            var manager = base.Add(view, viewName, createRegionManagerScope);
            this.Activate(view);
            return manager;
        }
    }

    /// <summary>
    /// An ordered view list that reports each insertion and removal with its index, so an items control bound to it follows.
    /// </summary>
    internal sealed class ViewsCollection : IViewsCollection
    {
        private readonly List<object> items = new List<object>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value)
        {
            return this.items.Contains(value);
        }

        public int IndexOf(object value)
        {
            return this.items.IndexOf(value);
        }

        /// <summary>
        /// Inserts after every item that does not sort after the new one.
        /// </summary>
        public void Insert(object item, Comparison<object> comparison)
        {
            var index = this.items.Count;
            while (index > 0 && comparison(this.items[index - 1], item) > 0)
            {
                index--;
            }

            this.items.Insert(index, item);
            this.Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void Remove(object item)
        {
            var index = this.items.IndexOf(item);
            if (index >= 0)
            {
                this.items.RemoveAt(index);
                this.Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            }
        }

        public IEnumerator<object> GetEnumerator()
        {
            return this.items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// A view and its DataContext (the view model), the two places where navigation and lifetime interfaces are looked for.
    /// </summary>
    internal static class ViewParts
    {
        public static IEnumerable<T> Of<T>(object view) where T : class
        {
            var onView = view as T;
            if (onView != null)
            {
                yield return onView;
            }

            var onModel = DataContextOf(view) as T;
            if (onModel != null && !ReferenceEquals(onModel, onView))
            {
                yield return onModel;
            }
        }

        /// <summary>
        /// The view's DataContext, read by name so views of any element type (or plain objects) work.
        /// </summary>
        public static object DataContextOf(object view)
        {
            if (view == null)
            {
                return null;
            }

            var property = view.GetType().GetProperty("DataContext", BindingFlags.Public | BindingFlags.Instance);
            return property == null || property.GetIndexParameters().Length > 0 ? null : property.GetValue(view, null);
        }
    }
}
