/*
 * Keeps each check box's checked state and a shared IList in step, in both directions, for check
 * boxes whose DataContext is one item of that list. Setting the attached Items property on a
 * CheckBox creates one CheckedListBoxSelectedItemBehavior per check box and stores it in a private
 * attached property. That object sets IsChecked from list membership on Loaded, adds or removes
 * the DataContext when the user checks or unchecks, and follows CollectionChanged when the list
 * raises it. Each side unhooks the other's handler while it writes, so a change never loops back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;


namespace Brinotec.Client.Infrastructure.Behaviors
{
    /// <summary>
    /// The purpose:
    ///     - This class is used by the Check Box items of the DC Multi Select Box
    ///     - Inherited behaviors by the children
    ///     - if the Multi Select Box contains 3 DCs and we already selected 2 of them that contain same values then
    ///     coresponding Check Boxes will be checked
    /// </summary>
    public static class CheckedListBoxSelectedItems
    {
        /// <summary>
        /// Attached property set from XAML; its change callback is the only place a behavior gets
        /// created.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.RegisterAttached("Items", typeof(IList), typeof(CheckedListBoxSelectedItems),
                new PropertyMetadata(null, ItemsPropertyChanged));

        /// <summary>
        /// Keeps the behavior reachable for as long as the check box lives, and lets AttachBehavior
        /// see that one already exists.
        /// </summary>
        private static readonly DependencyProperty CheckBoxSelectionBehaviorProperty =
            DependencyProperty.RegisterAttached("ItemsBehavior", typeof(CheckedListBoxSelectedItemBehavior),
                typeof(CheckBox), null);
        public static void SetItems(CheckBox checkBox, IList list)
        {
            checkBox.SetValue(ItemsProperty,list);
        }

        public static IList GetItems(CheckBox checkBox)
        {
            return checkBox.GetValue(ItemsProperty) as IList;
        }

        private static void ItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var checkBox = d as CheckBox;
            if (checkBox != null)
            {
                AttachBehavior(checkBox, e.NewValue as IList);
            }
        }
        private static void AttachBehavior(CheckBox target, IList list)
        {
            var behavior = target.GetValue(CheckBoxSelectionBehaviorProperty)
                as CheckedListBoxSelectedItemBehavior;

            // Only the first Items value builds a behavior. A later value reaches this method but
            // leaves the existing behavior and its bound list in place.
            if (behavior == null)
            {
                behavior = new CheckedListBoxSelectedItemBehavior(target, list);
                target.SetValue(CheckBoxSelectionBehaviorProperty, behavior);
            }
        }
    }

    public class CheckedListBoxSelectedItemBehavior
    {
        private readonly CheckBox checkBox;
        private readonly IList boundList;

        /// <summary>
        /// The list's CollectionChanged is only followed when the list implements
        /// INotifyCollectionChanged, as ObservableCollection does.
        /// </summary>
        public CheckedListBoxSelectedItemBehavior(CheckBox target, IList list)
        {
            boundList = list;
            checkBox = target;
            checkBox.Checked += new RoutedEventHandler(checkBox_Checked);
            checkBox.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
            checkBox.Loaded += new RoutedEventHandler(OnLoaded);
            var notifyCollectionChanged = boundList as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(coll_CollectionChanged);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked are unhooked while IsChecked is set from the list. If
            // DataContext A is already in the list, setting IsChecked to true would otherwise
            // raise Checked and add A a second time. The removal works because delegates for the
            // same method and target compare equal.
            checkBox.Checked -= new RoutedEventHandler(checkBox_Checked);
            checkBox.Unchecked -= new RoutedEventHandler(checkBox_Unchecked);
            if (boundList.Contains(checkBox.DataContext))
            {
                checkBox.IsChecked = true;
            }
            else
            {
                checkBox.IsChecked = false;
            }
            checkBox.Checked += new RoutedEventHandler(checkBox_Checked);
            checkBox.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
        }

        private void coll_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // in case we add something to our list
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // Only a check box whose DataContext is among the added items changes, and Checked
                // is unhooked so the item is not added again. A Reset, such as Clear on
                // ObservableCollection, carries neither NewItems nor OldItems and changes no check
                // box.
                if (e.NewItems.Contains(checkBox.DataContext))
                {
                    checkBox.Checked -= new RoutedEventHandler(checkBox_Checked);
                    checkBox.IsChecked = true;
                    checkBox.Checked += new RoutedEventHandler(checkBox_Checked);
                }
            }
            // in case we remove something from our lists
            else if (e.OldItems != null && (e.OldItems.Count > 0))
            {
                // Unchecked is unhooked so this write does not call Remove on the list. A Replace
                // carries NewItems, so only the branch above runs for it.
                if (e.OldItems.Contains(checkBox.DataContext))
                {
                    checkBox.Unchecked -= new RoutedEventHandler(checkBox_Unchecked);
                    checkBox.IsChecked = false;
                    checkBox.Unchecked += new RoutedEventHandler(checkBox_Unchecked);
                }
            }
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            var notifyCollectionChanged = boundList as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                // Stops listening while this behavior adds to the list itself, so its own Add does
                // not come back through coll_CollectionChanged. Other behaviors bound to the same
                // list still get the notification.
                notifyCollectionChanged.CollectionChanged -=
                new NotifyCollectionChangedEventHandler(coll_CollectionChanged);
            }
            boundList.Add(checkBox.DataContext);
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(coll_CollectionChanged);
            }
        }

        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var notifyCollectionChanged = boundList as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged -=
                new NotifyCollectionChangedEventHandler(coll_CollectionChanged);
            }
            // Same pattern as checkBox_Checked, with the DataContext taken out of the list
            // instead.
            boundList.Remove(checkBox.DataContext);
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(coll_CollectionChanged);
            }
        }
    }

}
