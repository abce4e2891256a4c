// Stand-in for Prism 4's region adapters: IRegionAdapter, RegionAdapterBase<T>, RegionAdapterMappings and the adapters for
// ContentControl, ItemsControl and TabControl.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions.Behaviors;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionAdapter
    {
        /// <summary>
        /// Creates the region for the control and ties the two together.
        /// </summary>
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>
    /// Creates a region (CreateRegion), ties it to the control (Adapt), then attaches the adapter's own behaviors
    /// (AttachBehaviors) and those of the behavior factory (AttachDefaultBehaviors).
    /// </summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            this.RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; set; }

        /// <summary>
        /// Prism throws ArgumentNullException for a null regionName and also sets the control's
        /// observable region before Adapt; this stub accepts a null name and does neither.
        /// </summary>
        public IRegion Initialize(T regionTarget, string regionName)
        {
            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }

            var region = this.CreateRegion();
            region.Name = regionName;
            this.Adapt(region, regionTarget);
            this.AttachBehaviors(region, regionTarget);
            this.AttachDefaultBehaviors(region, regionTarget);
            return region;
        }

        /// <summary>
        /// A null target throws InvalidOperationException here, where Prism throws
        /// ArgumentNullException.
        /// </summary>
        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName)
        {
            var target = regionTarget as T;
            if (target == null)
            {
                throw new InvalidOperationException(string.Format("{0} adapts {1}, not {2}.", this.GetType().Name, typeof(T).Name, regionTarget == null ? "null" : regionTarget.GetType().Name));
            }

            return this.Initialize(target, regionName);
        }

        protected virtual void AttachDefaultBehaviors(IRegion region, T regionTarget)
        {
            if (this.RegionBehaviorFactory == null)
            {
                return;
            }

            foreach (var key in this.RegionBehaviorFactory.ToList())
            {
                if (!region.Behaviors.ContainsKey(key))
                {
                    var behavior = this.RegionBehaviorFactory.CreateFromKey(key);
                    var hostAware = behavior as IHostAwareRegionBehavior;
                    if (hostAware != null)
                    {
                        hostAware.HostControl = regionTarget as DependencyObject;
                    }

                    region.Behaviors.Add(key, behavior);
                }
            }
        }

        protected virtual void AttachBehaviors(IRegion region, T regionTarget)
        {
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>
    /// Which adapter handles which control type; a control without its own mapping takes its nearest base type's.
    /// </summary>
    [Export(typeof(RegionAdapterMappings))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null)
            {
                throw new ArgumentNullException("controlType");
            }

            if (adapter == null)
            {
                throw new ArgumentNullException("adapter");
            }

            if (this.mappings.ContainsKey(controlType))
            {
                throw new InvalidOperationException("An adapter is already registered for " + controlType.Name + ".");
            }

            this.mappings.Add(controlType, adapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (this.mappings.TryGetValue(type, out adapter))
                {
                    return adapter;
                }
            }

            throw new KeyNotFoundException("No region adapter is registered for " + controlType.Name + ".");
        }
    }

    /// <summary>
    /// The control shows the region's active view as its Content; the first view added is activated when none is active.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        /// <summary>
        /// Prism also rejects a ContentControl whose Content is bound but currently null; this stub
        /// checks only the current Content value.
        /// </summary>
        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            if (regionTarget.Content != null)
            {
                throw new InvalidOperationException("A ContentControl that hosts a region must have no content of its own.");
            }

            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                {
                    region.Activate(e.NewItems[0]);
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }

    /// <summary>
    /// The control's items are all the region's views, in ViewSortHint order, every one of them active.
    /// </summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            // Prism moves an ItemsControl's existing items into the region and clears them, and in
            // WPF it also rejects a bound ItemsSource; this stub throws on any existing item and
            // checks only the current ItemsSource value.
            if (regionTarget.ItemsSource != null || regionTarget.Items.Count > 0)
            {
                throw new InvalidOperationException("An ItemsControl that hosts a region must have no items of its own.");
            }

            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }
    }

    /// <summary>
    /// One tab per view of the region; the selected tab is the active view.
    /// </summary>
    public class TabControlRegionAdapter : RegionAdapterBase<TabControl>
    {
        public TabControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, TabControl regionTarget)
        {
            if (regionTarget.ItemsSource != null || regionTarget.Items.Count > 0)
            {
                throw new InvalidOperationException("A TabControl that hosts a region must have no items of its own.");
            }
        }

        protected override void AttachBehaviors(IRegion region, TabControl regionTarget)
        {
            base.AttachBehaviors(region, regionTarget);
            region.Behaviors.Add(SelectorSyncBehavior.BehaviorKey, new SelectorSyncBehavior { HostControl = regionTarget });
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }

        /// <summary>
        /// Binds the selector's items to the region's views and keeps its selection and the active view in step.
        /// </summary>
        private sealed class SelectorSyncBehavior : RegionBehavior, IHostAwareRegionBehavior
        {
            public const string BehaviorKey = "SelectorItemsSourceSync";

            private TabControl host;

            public DependencyObject HostControl
            {
                get { return this.host; }
                set { this.host = (TabControl)value; }
            }

            protected override void OnAttach()
            {
                this.host.ItemsSource = this.Region.Views;
                this.host.SelectionChanged += this.OnSelectionChanged;
                this.Region.ActiveViews.CollectionChanged += this.OnActiveViewsChanged;
            }

            private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                if (e.OriginalSource != this.host)
                {
                    return;
                }

                foreach (var removed in e.RemovedItems.Cast<object>().Where(this.Region.ActiveViews.Contains))
                {
                    this.Region.Deactivate(removed);
                }

                foreach (var added in e.AddedItems.Cast<object>().Where(v => this.Region.Views.Contains(v) && !this.Region.ActiveViews.Contains(v)))
                {
                    this.Region.Activate(added);
                }
            }

            private void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    this.host.SelectedItem = e.NewItems[0];
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove && this.host.SelectedItem != null && e.OldItems.Contains(this.host.SelectedItem))
                {
                    this.host.SelectedItem = null;
                }
            }
        }
    }
}
