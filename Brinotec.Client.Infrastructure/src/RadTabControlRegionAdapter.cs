/*
 * Prism region adapter that hosts a region in a Telerik RadTabControl. Each region view becomes a
 * tab, and the selected tab tracks the active view. AttachBehaviors adds a sync behavior that
 * binds the tab control's ItemsSource to Region.Views. It then relays selection changes into
 * Activate and Deactivate, and active-view changes back into SelectedItem. CreateRegion makes a
 * SingleActiveRegion, so at most one view is active at a time.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Regions.Behaviors;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TabControl;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// NonShared makes MEF create a separate adapter instance for each import.
    /// </summary>
    [Export(typeof(RadTabControlRegionAdapter))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RadTabControlRegionAdapter : RegionAdapterBase<RadTabControl>
    {
        [ImportingConstructor]
        public RadTabControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        /// <summary>
        /// The control must not already have an ItemsSource, because the sync behavior takes over
        /// ItemsSource when it attaches.
        /// </summary>
        protected override void Adapt(IRegion region, RadTabControl regionTarget)
        {
            if (regionTarget.ItemsSource != null)
            {
                throw new InvalidOperationException("ItemsControlHasItemsSourceException");
            }
        }
        
        protected override void AttachBehaviors(IRegion region, RadTabControl regionTarget)
        {
            base.AttachBehaviors(region, regionTarget);
            // The behavior gets its host before being added. Setting the host after the behavior
            // attaches throws.
            region.Behaviors.Add(RadTabControlRegionSyncBehavior.BehaviorKey, new RadTabControlRegionSyncBehavior { HostControl = regionTarget });
        }
        
        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }

        private class RadTabControlRegionSyncBehavior : RegionBehavior, IHostAwareRegionBehavior
        {
            public const string BehaviorKey = "RadTabControlRegionSyncBehavior";
            private static readonly DependencyProperty IsGeneratedProperty = DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(RadTabControlRegionSyncBehavior), null);

            private RadTabControl hostControl;
            /// <summary>
            /// The setter accepts only a RadTabControl and only before attach; either violation
            /// throws InvalidOperationException.
            /// </summary>
            public DependencyObject HostControl
            {
                get { return this.hostControl; }
                set
                {
                    RadTabControl adapterControl = value as RadTabControl;
                    if (adapterControl == null)
                    {
                        throw new InvalidOperationException("HostControlMustBeARadTabControl");
                    }

                    if (this.IsAttached)
                    {
                        throw new InvalidOperationException("HostControlCannotBeSetAfterAttach");
                    }

                    this.hostControl = adapterControl;
                }
            }

            protected override void OnAttach()
            {
                if (this.hostControl == null)
                {
                    throw new InvalidOperationException("HostControlCannotBeNull");
                }
                
                // Tabs are generated from Region.Views, so adding or removing views adds or
                // removes tabs.
                this.hostControl.ItemsSource = this.Region.Views;
                this.hostControl.SelectionChanged += this.OnSelectionChanged;
                this.Region.ActiveViews.CollectionChanged += OnActiveViewsChanged;
            }
                
            /// <summary>
            /// Acts only when the event's sender is the host control. Deselected tabs are
            /// deactivated if they are region views that are still active. Newly selected tabs are
            /// activated if not already active.
            /// </summary>
            private void OnSelectionChanged(object sender, RoutedEventArgs args)
            {
                var selectionChangedEventArgs = args as RadSelectionChangedEventArgs;
                if (sender == this.hostControl)
                {
                    foreach (object removedItem in selectionChangedEventArgs.RemovedItems)
                    {
                        if (this.Region.Views.Contains(removedItem) && this.Region.ActiveViews.Contains(removedItem))
                        {
                            this.Region.Deactivate(removedItem);
                        }
                    }

                    foreach (object addedItem in selectionChangedEventArgs.AddedItems)
                    {
                        if (!this.Region.ActiveViews.Contains(addedItem))
                        {
                            this.Region.Activate(addedItem);
                        }
                    }
                }
            }
            
            // Keep the selector in sync with the active views.
            private void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only the first new item is selected, which matches a single-active region. Move,
                // Replace and Reset actions are ignored.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    this.hostControl.SelectedItem = e.NewItems[0];
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // Clears the selection only when the removed views include the selected tab.
                    if (this.hostControl.SelectedItem != null && e.OldItems.Contains(this.hostControl.SelectedItem))
                    {
                        this.hostControl.SelectedItem = null;
                    }
                }
            }
        }
    }
}
