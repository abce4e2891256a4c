/*
 * Hides a Telerik HeaderedItemsControl while its ItemsSource is an empty collection and brings it
 * back once items appear. On attach, the behavior binds its own Source property to the control's
 * ItemsSource, so each assignment runs OnSourceChanged. It also watches the control's Items for
 * later changes. Visibility is recalculated in both directions only when a new source is assigned;
 * item changes can only make the control visible.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// This Behavior is used to attache automatic empty datagrid functionality
    /// Thic class is used in AvaliableGridview, SelectedGridview
    /// fields
    /// </summary>
    public class EmptyHeaderedItemsControlBehavoir : Behavior<HeaderedItemsControl>
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(object), typeof(EmptyHeaderedItemsControlBehavoir),
            new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty InvisibleContentProperty =
            DependencyProperty.RegisterAttached("InvisibleContent", typeof(DataTemplate), typeof(EmptyHeaderedItemsControlBehavoir),
            new PropertyMetadata(null));

        protected override void OnAttached()
        {
            // Binding on the behavior rather than the control makes d in OnSourceChanged the
            // behavior instance. The control's current ItemsSource is applied at once, before the
            // Items subscription.
            BindingOperations.SetBinding(this, SourceProperty, new Binding("ItemsSource") { Source = AssociatedObject });
            ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged += OnItemsChanged;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= OnItemsChanged;
            base.OnDetaching();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // No branch collapses the control here, so removing every item keeps it visible until
            // an empty ItemsSource is assigned.
            if (AssociatedObject.Items.Count > 0)
            {
                AssociatedObject.Visibility = Visibility.Visible;
            }
        }

        public static object GetSource(DependencyObject dependencyObj)
        {
            if (dependencyObj == null)
            {
                throw new ArgumentNullException("dependencyObj");
            }
            // Any DependencyObject can hold Source; only the value bound on the behavior drives
            // visibility.
            return dependencyObj.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject dependencyObj, object value)
        {
            if (dependencyObj == null)
            {
                throw new ArgumentNullException("dependencyObj");
            }
            dependencyObj.SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Collapses the control when an empty ICollection is assigned. Any other source, or an
        /// added item, makes it visible again.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null source changes nothing. Example: assigning an empty ObservableCollection
            // collapses the control, while one with 2 items, or an enumerable that is not an
            // ICollection, makes it visible.
            if (e.NewValue != null)
            {
                HeaderedItemsControl headeredItemsControl = (d as EmptyHeaderedItemsControlBehavoir).AssociatedObject;
                var collection = e.NewValue as ICollection;
                if (collection != null && collection.Count == 0)
                {
                    headeredItemsControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    headeredItemsControl.Visibility = Visibility.Visible;
                }
            }
        }

        public static DataTemplate GetInvisibleContent(DependencyObject dependencyObj)
        {
            if (dependencyObj == null)
            {
                throw new ArgumentNullException("dependencyObj");
            }
            return (DataTemplate)dependencyObj.GetValue(InvisibleContentProperty);
        }

        public static void SetInvisibleContent(DependencyObject dependencyObj, DataTemplate value)
        {
            if (dependencyObj == null)
            {
                throw new ArgumentNullException("dependencyObj");
            }
            dependencyObj.SetValue(InvisibleContentProperty, value);
        }
    }
}
