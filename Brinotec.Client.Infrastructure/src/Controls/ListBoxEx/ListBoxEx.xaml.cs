/*
 * Wraps an inner list with a pager, a header, a tool pane and filter, sort and group pickers,
 * forwarding dependency property values to those parts. Sorting and filtering are passed to the
 * items source when it implements ISortedCollection or IFilteredCollection, while grouping is done
 * on the inner list itself. Filters picked by toggle buttons or by the filter combo box build up
 * in one private list, and every change sends the whole list to the source. A paged source drives
 * the inner list through its PageChanged event instead of a direct binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Brinotec.Client.Infrastructure.Converters;
using Brinotec.Client.Infrastructure.Util;

namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx {
    public partial class ListBoxEx : UserControl {

        /// <summary>
        /// Filters now in effect, in the order they were applied. Every change sends this whole
        /// list to the source, not just the filter that changed.
        /// </summary>
        private readonly List<IFilterExpression> appliedFilters;

        public ListBoxEx() {
            InitializeComponent();

            // Assigning these properties runs their change callbacks, which show the sort and
            // group combo boxes and their labels. The collapse lines below must come after these
            // assignments, or the pickers would show with empty lists.
            SortExpression = new List<ISortExpression>();
            GroupExpression = new List<IGroupExpression>();

            // The pickers stay hidden until a caller assigns its own SortExpression or
            // GroupExpression collection.
            ComboBoxGroup.Visibility = Visibility.Collapsed;
            ComboBoxSort.Visibility = Visibility.Collapsed;
            TextBlockSort.Visibility = Visibility.Collapsed;
            TextBlockGroup.Visibility = Visibility.Collapsed;
            appliedFilters = new List<IFilterExpression>();
        }

        #region Dependency properties

        /// <summary>
        /// Defaults to 0, and the change callback does not run for that default, so the pager only
        /// receives values that are set explicitly.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(
            "PageSize", typeof(int), typeof(ListBoxEx), new PropertyMetadata(0, OnPageSizeCount));

        public int PageSize {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// Static callback required by the registration; it only casts the owner and forwards to
        /// the instance method, the same pattern used for each property below.
        /// </summary>
        private static void OnPageSizeCount(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)obj).OnPageSizeChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Subclasses that override this must set pager.PageSize themselves, or the pager never
        /// sees the new size.
        /// </summary>
        protected virtual void OnPageSizeChanged(object oldValue, object newValue) {
            pager.PageSize = (int)newValue;
        }

        /// <summary>
        /// Typed as object so any source can be assigned; the change handler chooses paging or
        /// direct binding by the runtime type.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(ListBoxEx), new PropertyMetadata(null, OnItemsSourceChanged));

        public object ItemsSource {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)obj).OnItemsSourceChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// A paged source goes to the pager and the inner list is filled only when a page changes.
        /// Any other source is bound to the inner list directly. The handler is removed from an
        /// earlier paged source, so only the current source updates the inner list.
        /// </summary>
        protected virtual void OnItemsSourceChanged(object oldValue, object newValue) {
            var oldSource = oldValue as IPagedCollectionView;
            if (oldSource != null) {
                oldSource.PageChanged -= OnSourcePageChanged;
            }

            if (newValue is IPagedCollectionView) {
                var source = newValue as IPagedCollectionView;

                pager.Visibility = Visibility.Visible;
                pager.Source = (IEnumerable)newValue;

                source.PageChanged += OnSourcePageChanged;
            } else {
                // A non-paged source is bound as it is, so the inner list follows that
                // collection's own change notifications.
                InnerList.ItemsSource = newValue;
            }
        }

        void OnSourcePageChanged(object sender, EventArgs e) {
            // The sender is the paged source. Its current page is copied into a new List, so the
            // inner list gets a fresh reference on each page change and shows only that page's
            // items.
            var list = (sender as IEnumerable).Cast<object>().ToList();
            InnerList.ItemsSource = list;
        }

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            "ItemTemplate", typeof(DataTemplate), typeof(ListBoxEx), new PropertyMetadata(null, OnItemTemplateChanged));

        public DataTemplate ItemTemplate {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        private static void OnItemTemplateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).ItemTemplateChanged((DataTemplate)args.OldValue, (DataTemplate)args.NewValue);
        }

        private void ItemTemplateChanged(DataTemplate oldValue, DataTemplate newValue) {
            InnerList.ItemTemplate = newValue;
        }

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
            "HeaderTemplate", typeof(DataTemplate), typeof(ListBoxEx), new PropertyMetadata(null, OnHeaderTemplateChanged));

        public DataTemplate HeaderTemplate {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        private static void OnHeaderTemplateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).HeaderTemplateChanged((DataTemplate)args.OldValue, (DataTemplate)args.NewValue);
        }

        /// <summary>
        /// A null template is ignored. The header keeps its earlier template and stays visible once
        /// shown, because nothing here collapses ListHeaderBorder.
        /// </summary>
        private void HeaderTemplateChanged(DataTemplate oldValue, DataTemplate newValue) {
            if (newValue == null) {
                return;
            }
            ListHeader.ContentTemplate = newValue;
            ListHeaderBorder.Visibility = Visibility.Visible;
        }

        public static readonly DependencyProperty ToolPaneCustomTemplateProperty = DependencyProperty.Register(
            "ToolPaneCustomTemplate", typeof(DataTemplate), typeof(ListBoxEx), new PropertyMetadata(null, OnToolPaneCustomTemplateChanged));

        public DataTemplate ToolPaneCustomTemplate {
            get { return (DataTemplate)GetValue(ToolPaneCustomTemplateProperty); }
            set { SetValue(ToolPaneCustomTemplateProperty, value); }
        }

        private static void OnToolPaneCustomTemplateChanged(DependencyObject dependencyObject,
                                                            DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).ToolPaneCustomTemplateChanged((DataTemplate)args.OldValue,
                                                                        (DataTemplate)args.NewValue);
        }

        private void ToolPaneCustomTemplateChanged(DataTemplate oldValue, DataTemplate newValue) {
            ToolPaneCustomContent.ContentTemplate = newValue;
        }

        public static readonly DependencyProperty DefaultGroupProperty = DependencyProperty.Register(
            "DefaultGroup", typeof(IGroupExpression), typeof(ListBoxEx), new PropertyMetadata(null, OnDefaultGroupChanged));

        public IGroupExpression DefaultGroup {
            get { return (IGroupExpression)GetValue(DefaultGroupProperty); }
            set { SetValue(DefaultGroupProperty, value); }
        }

        private static void OnDefaultGroupChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).DefaultGroupChanged((IGroupExpression)args.OldValue, (IGroupExpression)args.NewValue);
        }

        /// <summary>
        /// The default may arrive before or after the group list. This covers the after case, and
        /// GroupExpressionChanged covers the before case. The grouping itself is applied by the
        /// combo box selection handler, not here.
        /// </summary>
        private void DefaultGroupChanged(IGroupExpression oldValue, IGroupExpression newValue) {
            if (newValue == null) {
                return;
            }
            ComboBoxGroup.SelectedItem = newValue;
        }

        public static readonly DependencyProperty DefaultSortProperty = DependencyProperty.Register(
            "DefaultSort", typeof(ISortExpression), typeof(ListBoxEx), new PropertyMetadata(null, OnDefaultSortChanged));

        public ISortExpression DefaultSort {
            get { return (ISortExpression)GetValue(DefaultSortProperty); }
            set { SetValue(DefaultSortProperty, value); }
        }

        private static void OnDefaultSortChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).DefaultSortChanged((ISortExpression)args.OldValue, (ISortExpression)args.NewValue);
        }

        /// <summary>
        /// Mirrors DefaultGroupChanged: it only selects the item, and the sort combo box handler
        /// performs the actual sort.
        /// </summary>
        private void DefaultSortChanged(ISortExpression oldValue, ISortExpression newValue) {
            if (newValue == null) {
                return;
            }

            // The constructor's empty list keeps this non-null unless a caller sets SortExpression
            // to null explicitly.
            if (SortExpression == null) {
                return;
            }
            ComboBoxSort.SelectedItem = newValue;
        }

        public static readonly DependencyProperty FilterExpressionProperty = DependencyProperty.Register(
            "FilterExpression", typeof(object), typeof(ListBoxEx), new PropertyMetadata(null, OnFilterExpressionChanged));

        public object FilterExpression {
            get { return GetValue(FilterExpressionProperty); }
            set { SetValue(FilterExpressionProperty, value); }
        }

        private static void OnFilterExpressionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).FilterExpressionChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Any value that is not enumerable, null included, is ignored, and FilterControl keeps its
        /// earlier items.
        /// </summary>
        private void FilterExpressionChanged(object oldValue, object newValue) {
            if (!(newValue is IEnumerable)) {
                return;
            }

            FilterControl.ItemsSource = (IEnumerable)newValue;
        }

        /// <summary>
        /// The change callback runs whenever a new collection instance is assigned, including the
        /// empty list the constructor sets.
        /// </summary>
        public static readonly DependencyProperty SortExpressionProperty = DependencyProperty.Register(
            "SortExpression", typeof(IEnumerable<ISortExpression>), typeof(ListBoxEx), new PropertyMetadata(null, OnSortExpressionChanged));

        public IEnumerable<ISortExpression> SortExpression {
            get { return (IEnumerable<ISortExpression>)GetValue(SortExpressionProperty); }
            set { SetValue(SortExpressionProperty, value); }
        }

        private static void OnSortExpressionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).SortExpressionChanged((IEnumerable<ISortExpression>)args.OldValue,
                                                                (IEnumerable<ISortExpression>)
                                                                args.NewValue);
        }

        /// <summary>
        /// A null list is ignored, and the combo box keeps its earlier items and visibility.
        /// </summary>
        private void SortExpressionChanged(IEnumerable<ISortExpression> oldValue, IEnumerable<ISortExpression> newValue) {
            if (newValue == null) {
                return;
            }

            ComboBoxSort.ItemsSource = newValue;
            ComboBoxSort.Visibility = System.Windows.Visibility.Visible;
            TextBlockSort.Visibility = Visibility.Visible;

            // Reapplying DefaultSort covers the case where the default was set before this list.
            // If the default is not among the new items, the combo box has nothing to select.
            if (DefaultSort != null) {
                ComboBoxSort.SelectedItem = DefaultSort;
            }
        }

        public static readonly DependencyProperty GroupExpressionProperty = DependencyProperty.Register(
            "GroupExpression", typeof(IEnumerable<IGroupExpression>), typeof(ListBoxEx), new PropertyMetadata(null, OnGroupExpressionChanged));

        public IEnumerable<IGroupExpression> GroupExpression {
            get { return (IEnumerable<IGroupExpression>)GetValue(GroupExpressionProperty); }
            set { SetValue(GroupExpressionProperty, value); }
        }

        private static void OnGroupExpressionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args) {
            ((ListBoxEx)dependencyObject).GroupExpressionChanged((IEnumerable<IGroupExpression>)args.OldValue,
                                                                 (IEnumerable<IGroupExpression>)args.NewValue);
        }

        private void GroupExpressionChanged(IEnumerable<IGroupExpression> oldValue, IEnumerable<IGroupExpression> newValue) {
            if (newValue == null) {
                return;
            }
            ComboBoxGroup.ItemsSource = newValue;
            ComboBoxGroup.Visibility = Visibility.Visible;

            TextBlockGroup.Visibility = Visibility.Visible;

            if (DefaultGroup != null) {
                ComboBoxGroup.SelectedItem = DefaultGroup;
            }
        }

        /// <summary>
        /// Has no change callback. It is only read by UpdateDataSourceGroup, where a null value
        /// turns grouping off completely.
        /// </summary>
        public static readonly DependencyProperty GroupHeaderConfigurationProperty = DependencyProperty.Register(
            "GroupHeaderConfiguration", typeof(GroupHeaderConfiguration), typeof(ListBoxEx), new PropertyMetadata(null));

        public GroupHeaderConfiguration GroupHeaderConfiguration {
            get { return (GroupHeaderConfiguration)GetValue(GroupHeaderConfigurationProperty); }
            set { SetValue(GroupHeaderConfigurationProperty, value); }
        }

        #endregion

        #region Interaction logic

        /// <summary>
        /// The toggle's DataContext is taken as the filter expression. A null IsChecked counts as
        /// unchecked, so a three-state toggle in the indeterminate state removes its filter.
        /// </summary>
        private void OnRadioButtonClick(object sender, RoutedEventArgs e) {
            var button = sender as ToggleButton;

            if (button == null) {
                return;
            }

            var expression = button.DataContext as IFilterExpression;

            if (button.IsChecked.HasValue && button.IsChecked.Value) {
                ApplyFilter(expression);
            } else {
                RemoveFilter(expression);
            }

            // Runs after every click, both after adding a filter and after removing one.
            UpdateDataSourceFilter();
        }

        /// <summary>
        /// Clears the whole multi-selection of the inner list, not just one item.
        /// </summary>
        private void ClearSelectedItems() {
            InnerList.SelectedItems.Clear();
        }

        private void ApplyFilter(IFilterExpression filterExpression) {
            appliedFilters.Add(filterExpression);
        }

        /// <summary>
        /// List.Remove drops only the first equal entry and does nothing when the entry is absent,
        /// so an expression added twice needs two removals.
        /// </summary>
        private void RemoveFilter(IFilterExpression filterExpression) {
            appliedFilters.Remove(filterExpression);
        }

        /// <summary>
        /// When the source does not implement IFilteredCollection, filter choices are still
        /// recorded but change nothing that is shown.
        /// </summary>
        private void UpdateDataSourceFilter() {
            var filtered = ItemsSource as IFilteredCollection;
            if (filtered != null) {
                filtered.FilterData(appliedFilters);
            }
        }

        /// <summary>
        /// The selection is cleared before each sort request, even when the source cannot sort.
        /// </summary>
        private void UpdateDataSourceSort(ISortExpression expression) {
            ClearSelectedItems();

            var sorted = ItemsSource as ISortedCollection;

            if (sorted != null) {
                sorted.Sort(expression);
            }
        }

        private void UpdateDataSourceGroup(IGroupExpression expression) {
            // Clearing first keeps at most one group description, so a new group choice replaces
            // the old one instead of nesting under it. A null expression or a null configuration
            // leaves the list ungrouped.
            InnerList.GroupDescriptions.Clear();

            if (expression == null || GroupHeaderConfiguration == null) {
                return;
            }

            // The grouping property name comes from PropertyInfoUtil applied to the expression's
            // Expression.
            var propertyGroup = new PropertyGroupDescription(PropertyInfoUtil.GetPropertyName(expression.Expression));

            InnerList.GroupDescriptions.Add(propertyGroup);
        }

        private void OnBindingContextMenu(object sender, ValueConvertingEventArgs e) {
        }

        /// <summary>
        /// Chooses the filter item template by the kind of expression: with no Predicate it uses
        /// "FilterExpression2", otherwise "FilterExpression1". A value that is not an
        /// IFilterExpression leaves Result unchanged.
        /// </summary>
        private void OnSelectFilterTemplate(object sender, ValueConvertingEventArgs e) {
            var filterExpression = e.Value as IFilterExpression;

            if (filterExpression != null) {
                e.Result = filterExpression.Predicate == null ? Resources["FilterExpression2"] as
                                                                   DataTemplate : Resources["FilterExpression1"] as
                                                                                  DataTemplate;
            }
        }

        /// <summary>
        /// Uses only the first removed item and the first added item. Removal runs before the
        /// addition, so changing the selection swaps one filter for the other, and then the
        /// combined list is pushed to the source.
        /// </summary>
        private void FilterComboBoxSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e) {
            if (e.RemovedItems.Count > 0) {
                var filterExpression = e.RemovedItems[0] as IFilterExpression;
                RemoveFilter(filterExpression);
            }

            if (e.AddedItems.Count > 0) {
                var filterExpression = e.AddedItems[0] as IFilterExpression;
                ApplyFilter(filterExpression);
            }
            UpdateDataSourceFilter();
        }

        /// <summary>
        /// Grouping runs only when an item is added; clearing the selection leaves the current
        /// grouping in place.
        /// </summary>
        private void GroupComboBoxSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0) {
                var expression = e.AddedItems[0] as IGroupExpression;
                UpdateDataSourceGroup(expression);
            }
        }

        /// <summary>
        /// An empty selection returns without clearing the selection or sorting again. An added
        /// item that is not an ISortExpression reaches the source as null.
        /// </summary>
        private void SortComboBoxSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e) {
            if (e.AddedItems.Count <= 0) {
                return;
            }
            var expression = e.AddedItems[0] as ISortExpression;

            UpdateDataSourceSort(expression);

        }

        private void OnPageIndexChanged(object sender, Telerik.Windows.Controls.PageIndexChangedEventArgs e) {
        }

        #endregion
    }
}
