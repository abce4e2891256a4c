/*
 * Keeps a ListBox's SelectedItems and an IList in step in both directions. When the ListBox loads,
 * or the list raises Reset, the selection is rebuilt from the list using only items found in
 * ListBox.Items. Other list changes add NewItems to the selection and remove OldItems. Selection
 * changes add and remove items in the list, skipping duplicates and absent items. Each side drops
 * its subscription to the other's event while writing, so a change doesn't echo back.
 */
using System.Collections;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class SelectedItemsBehavior
    {
        private readonly ListBox _listBox;
        private readonly IList _boundList;

        public SelectedItemsBehavior(ListBox listBox, IList boundList)
        {
            _boundList = boundList;
            _listBox = listBox;

            _listBox.Loaded += OnLoaded;
            _listBox.SelectionChanged += OnSelectionChanged;

            var incc = boundList as INotifyCollectionChanged;

            if (incc != null)
                incc.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Also used to rebuild after Reset. Each bound item is looked up in Items so the selection
        /// holds the ListBox's own matching item; bound items the ListBox doesn't contain are
        /// skipped.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _listBox.SelectionChanged -= OnSelectionChanged;

            _listBox.SelectedItems.Clear();

            foreach (var item in _boundList)
            {
                var index = _listBox.Items.IndexOf(item);

                if (index >= 0)
                {
                    _listBox.SelectedItems.Add(_listBox.Items[index]);
                }
            }

            _listBox.SelectionChanged += OnSelectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The rebuild ignores its arguments, so passing null event args is enough.
                OnLoaded(_listBox, null);
                return;
            }

            _listBox.SelectionChanged -= OnSelectionChanged;

            // A Replace adds its new items and removes the old ones that are not among them.
            // A Reset carries neither list, so the selection is rebuilt from the bound list.
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    // Unlike the rebuild, new items are added to SelectedItems directly, without
                    // looking them up in Items.
                    if (!_listBox.SelectedItems.Contains(newItem))
                    {
                        _listBox.SelectedItems.Add(newItem);
                    }
                }
            }
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    if (_listBox.SelectedItems.Contains(oldItem) && (e.NewItems == null || !e.NewItems.Contains(oldItem)))
                    {
                        _listBox.SelectedItems.Remove(oldItem);
                    }
                }
            }

            _listBox.SelectionChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var incc = _boundList as INotifyCollectionChanged;

            // The list's notifications are suspended so the edits below don't re-enter
            // OnCollectionChanged and change the selection.
            if (incc != null)
                incc.CollectionChanged -= OnCollectionChanged;

            // When a change both adds and removes, the added items are copied to the bound list
            // and the removed items are taken out of it.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                foreach (var item in e.AddedItems)
                {
                    // The Contains checks keep the list free of duplicates and skip removing items
                    // it doesn't hold.
                    if (!_boundList.Contains(item))
                    {
                        _boundList.Add(item);
                    }
                }
            }
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                foreach (var item in e.RemovedItems)
                {
                    if (_boundList.Contains(item))
                    {
                        _boundList.Remove(item);
                    }
                }
            }

            if (incc != null)
                incc.CollectionChanged += OnCollectionChanged;
        }
    }
}
