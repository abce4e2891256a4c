/*
 * Collapses a DataGrid while its ItemsSource is an empty collection and shows it again when items
 * arrive. OnAttached binds the behavior's own Source property to the grid's ItemsSource, so each
 * new ItemsSource reaches OnSourceChanged. It also listens to the grid's Items for later changes.
 * A new source can hide or show the grid, while item changes can only show it.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// This Behavior is used to attache automatic empty datagrid functionality
    /// Thic class is used in AvaliableGridview, SelectedGridview
    /// fields
    /// </summary>
    public class EmptyDataGridBehavior : Behavior<DataGrid>
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(object), typeof(EmptyDataGridBehavior),
            new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty InvisibleContentProperty =
            DependencyProperty.RegisterAttached("InvisibleContent", typeof(DataTemplate), typeof(EmptyDataGridBehavior),
            new PropertyMetadata(null));

        protected override void OnAttached()
        {
            // The binding targets the behavior itself, so d in OnSourceChanged is this behavior.
            // The current ItemsSource goes through as soon as the binding is set.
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
            // Removing the last item leaves the grid visible; only assigning a new empty
            // ItemsSource collapses it again.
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
            // Source is an attached property readable on any DependencyObject, but the value this
            // class reacts to is the one bound on the behavior.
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
        /// Hides the grid only when the new source is an empty ICollection. Any other source, or
        /// an added item, makes it visible again.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null source leaves Visibility as it was. Example: an empty List collapses the
            // grid, while a list of 3 items, or an IEnumerable that is not an ICollection, shows
            // it.
            if (e.NewValue != null)
            {
                DataGrid datagrid = (d as EmptyDataGridBehavior).AssociatedObject;
                var collection = e.NewValue as System.Collections.ICollection;
                if (collection != null && collection.Count == 0)
                {
                    datagrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    datagrid.Visibility = Visibility.Visible;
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
