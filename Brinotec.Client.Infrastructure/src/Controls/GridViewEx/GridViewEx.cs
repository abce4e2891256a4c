/*
 * Wraps an inner grid (InnerList) in a user control that exposes its own dependency properties and
 * forwards most of them to the grid, a pager, a sort combo box or a filter list. Data enters
 * through ItemsSource. A paged view goes to the pager, and the grid then gets one page at a time
 * through SourcePageChanged; any other source is bound to the grid directly. Selection is copied
 * both ways between the grid and SelectedItem/SelectedItems, and the opposite handler is detached
 * during each copy so the two sides do not echo each other. Sort and filter choices are pushed
 * into the items source when it implements ISortedCollection or IFilteredCollection, with
 * appliedFilters as the shared list of chosen filters.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Converters;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Telerik.Windows.Controls.GridView;
using System.ComponentModel;
using Telerik.Windows.Data;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.Specialized;

namespace Brinotec.Client.Infrastructure.Controls.GridViewEx
{
    public partial class GridViewEx : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each property below that has a change callback copies its new value onto an inner
        /// control. ChildTableDefinitions, AutoExpandChildren and Columns have no callback and are
        /// only stored on this control; AutoExpandChildren is read later in OnRowLoaded.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(GridViewEx), new PropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(GridViewEx), new PropertyMetadata(null, OnSelectedItemChanged));
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(object), typeof(GridViewEx), new PropertyMetadata(null, OnSelectedItemsChanged));
        /// <summary>
        /// The Single default matches the branch InnerListSelectionChanged takes before any mode
        /// has been set.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(GridViewEx), new PropertyMetadata(SelectionMode.Single, OnSelectionModeChanged));
        /// <summary>
        /// SourcePageChanged compares each page's row count with this value. With the default of 0
        /// no page counts as short, so the pager always gets its full display mode.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(int), typeof(GridViewEx), new PropertyMetadata(0, OnPageSizeCount));
        public static readonly DependencyProperty ChildTableDefinitionsProperty = DependencyProperty.Register("ChildTableDefinitions", typeof (TableDefinitionCollection), typeof (GridViewEx), new PropertyMetadata(null));
        /// <summary>
        /// This metadata gives only a callback, so the default is null; the callback ignores null
        /// values.
        /// </summary>
        public static readonly DependencyProperty HierarchyChildDataTemplateProperty = DependencyProperty.Register("HierarchyChildDataTemplate", typeof(DataTemplate), typeof(GridViewEx), new PropertyMetadata(OnHierarchyChildDataTemplateChanged));
        public static readonly DependencyProperty ShowColumnHeadersProperty = DependencyProperty.Register("ShowColumnHeaders", typeof (bool), typeof (GridViewEx), new PropertyMetadata(true, OnShowColumnHeadersPropertyChanged));
        public static readonly DependencyProperty ShowColumnFootersProperty = DependencyProperty.Register("ShowColumnFooters", typeof (bool), typeof (GridViewEx), new PropertyMetadata(false, OnShowColumnFootersChanged));
        public static readonly DependencyProperty AutoExpandChildrenProperty = DependencyProperty.Register("AutoExpandChildren", typeof(bool), typeof(GridViewEx), new PropertyMetadata(false));
        public static readonly DependencyProperty HierarchyChildTemplateSelectorProperty = DependencyProperty.Register("HierarchyChildTemplateSelector", typeof (DataTemplateSelector), typeof (GridViewEx), new PropertyMetadata(OnHierarchyChildTemplateSelectorChanged));
        /// <summary>
        /// The change callback casts its target to GridViewEx, so the value takes effect only when
        /// it is set on this control.
        /// </summary>
        public static readonly DependencyProperty ContextMenuPropery = DependencyProperty.RegisterAttached("ContextMenu", typeof(FrameworkElement), typeof(GridViewEx), new PropertyMetadata(OnContextMenuChanged));
        /// <summary>
        /// Change callbacks run only when the value actually changes, so CanUserFreezeColumns stays
        /// false from the constructor until a non-zero count is set.
        /// </summary>
        public static readonly DependencyProperty FrozenColumnCountProperty = DependencyProperty.Register("FrozenColumnCount", typeof (int), typeof (GridViewEx), new PropertyMetadata(0, OnFrozenColumnCount));
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(GridViewColumnCollection), typeof(GridViewEx), new PropertyMetadata(null));
        /// <summary>
        /// Holds the sort choices offered in the sort combo box. A null value leaves the combo box
        /// as it was.
        /// </summary>
        public static readonly DependencyProperty SortExpressionProperty = DependencyProperty.Register("SortExpression", typeof(IEnumerable<ISortExpression>), typeof(GridViewEx), new PropertyMetadata(null, OnSortExpressionChanged));
        public static readonly DependencyProperty DefaultSortProperty = DependencyProperty.Register("DefaultSort", typeof (ISortExpression), typeof (GridViewEx), new PropertyMetadata(null, OnDefaultSortChanged));
        /// <summary>
        /// Typed as object; the callback checks at run time whether the value is enumerable and
        /// whether it raises collection-change events.
        /// </summary>
        public static readonly DependencyProperty FilterExpressionProperty = DependencyProperty.Register("FilterExpression",typeof (object), typeof (GridViewEx), new PropertyMetadata(null, OnFilterExpressionChanged));
        public static readonly DependencyProperty ToolPaneCustomTemplateProperty = DependencyProperty.Register("ToolPaneCustomTemplate", typeof(DataTemplate), typeof(GridViewEx), new PropertyMetadata(null, OnToolPaneCustomTemplateChanged));
        public static readonly DependencyProperty GridLinesVisibilityProperty = DependencyProperty.Register("GridLinesVisibility", typeof(GridLinesVisibility), typeof(GridViewEx), new PropertyMetadata(GridLinesVisibility.Both, OnGridLinesVisibilityChanged));
		public static readonly DependencyProperty RowDetailsTemplateProperty = DependencyProperty.Register("RowDetailsTemplate", typeof(DataTemplate), typeof(GridViewEx), new PropertyMetadata(null, OnRowDetailsTemplateChanged));
		public static readonly DependencyProperty RowDetailsVisibilityProperty = DependencyProperty.Register("RowDetailsVisibility", typeof(GridViewRowDetailsVisibilityMode), typeof(GridViewEx), new PropertyMetadata(GridViewRowDetailsVisibilityMode.Collapsed, OnRowDetailsVisibilityChanged));
		public static readonly DependencyProperty RowDetailsStyleProperty = DependencyProperty.Register("RowDetailsStyle", typeof(Style), typeof(GridViewEx), new PropertyMetadata(null, OnRowDetailsStyleChanged));

		/// <summary>
		/// Holds the filters currently chosen in the filter UI and is passed whole to
		/// IFilteredCollection.FilterData. List semantics apply: adding the same filter twice
		/// stores it twice, and each Remove takes out one occurrence.
		/// </summary>
		private readonly List<IFilterExpression> appliedFilters;

        public GridViewEx()
        {
            // Must run first, because the lines after it use InnerList, which InitializeComponent
            // creates.
            InitializeComponent();

            // Users cannot freeze columns until FrozenColumnCount changes.
            this.InnerList.CanUserFreezeColumns = false;
			this.appliedFilters = new List<IFilterExpression>();
            // This is one half of the two-way selection copy; SelectedItemsCollectionChanged
            // detaches it while it edits the grid.
            this.InnerList.SelectionChanged += this.InnerListSelectionChanged;

            // Double-clicks on the inner grid arrive through DoubleClickEvent, and
            // ClickDoubleClickEvent filters them before RowDoubleClicked is raised.
            DoubleClickHandler dcHandler = new DoubleClickHandler(this.InnerList);
            dcHandler.DoubleClickEvent += this.ClickDoubleClickEvent;

            // LayoutUpdated fires after every layout pass, so the search header's visibility is
            // worked out again each time instead of in the property callbacks.
            this.LayoutUpdated += GridViewEx_LayoutUpdated;
        }

        /// <summary>
        /// Raised with EventArgs.Empty and this control as sender; it carries no row.
        /// </summary>
        public event RowDoubleClickedEventHandler RowDoubleClicked;

        private void ClickDoubleClickEvent(object sender, MouseButtonEventArgs e)
		{
			// The original source is the innermost element that was clicked.
			var row = e.OriginalSource as FrameworkElement;

            // Only raises for an element that sits inside a cell without being the cell itself.
            // For example, a text element inside a cell passes; a click whose source is the
            // GridViewCell, or an element with no cell ancestor such as a header, is ignored.
            if (row != null && !(row is GridViewCell) && row.ParentOfType<GridViewCell>() != null && RowDoubleClicked != null)
            {
				RowDoubleClicked(this, EventArgs.Empty);
            }
        }
		
        private void InnerListSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // The copied value reaches OnSelectedItemChanged, which finds it equal to the grid's
            // selection and does not write it back, so the loop ends there.
            if (SelectionMode == SelectionMode.Single)
            {
                this.SelectedItem = this.InnerList.SelectedItem;
            }

            // SelectionMode.Extended matches neither branch, so in that mode neither SelectedItem
            // nor SelectedItems is updated from the grid.
            if (SelectionMode == SelectionMode.Multiple)
            {
                // If the bound object is not an IList, nothing is copied, but the handler is still
                // detached and attached again.
                var destination = SelectedItems as IList;
                var notify = SelectedItems as INotifyCollectionChanged;

                // Detached so the edits below do not come back through
                // SelectedItemsCollectionChanged and change the grid selection it is copying from.
                if (notify != null)
                    notify.CollectionChanged -= this.SelectedItemsCollectionChanged;

                if (destination != null)
                {
                    // Removals are applied before additions. For example, if the selection moves
                    // from A to B, A is removed and then B is added, leaving the list holding B.
                    if (e.RemovedItems != null)
                    {
                        foreach (var element in e.RemovedItems)
                            destination.Remove(element);
                    }

                    if (e.AddedItems != null)
                    {
                        foreach (var element in e.AddedItems)
                            destination.Add(element);
                    }
                }

                // Restores the single subscription made in OnSelectedItemsChanged.
                if (notify != null)
                    notify.CollectionChanged += this.SelectedItemsCollectionChanged;
            }
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)obj).OnItemsSourceChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// A paged view is handed to the pager, and the grid receives its rows only through
        /// SourcePageChanged. Any other source is bound to the grid directly, and the pager keeps
        /// whatever state it had. An earlier paged source no longer updates the grid.
        /// </summary>
        protected virtual void OnItemsSourceChanged(object oldValue, object newValue)
        {
            // Detaching happens before the null check, so clearing the source also stops page
            // updates.
            if (oldValue is IPagedCollectionView)
                ((IPagedCollectionView)oldValue).PageChanged -= SourcePageChanged;

            // Null clears both the grid and the pager and hides the pager.
            if (newValue == null)
            {
                this.InnerList.ItemsSource = null;
                this.pager.Source = null;
                this.pager.Visibility = Visibility.Collapsed;
                return;
            }

            // The grid's ItemsSource is not set here. It keeps its previous rows until the view
            // raises its first PageChanged.
            if (newValue is IPagedCollectionView)
            {
                var view = newValue as IPagedCollectionView;

                this.pager.Visibility = Visibility.Visible;
                this.pager.Source = newValue as IEnumerable;
                view.PageChanged += SourcePageChanged;
            }
            else
                this.InnerList.ItemsSource = newValue;
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)obj).OnSelectedItemChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnSelectedItemChanged(object oldValue, object newValue)
        {
            // Compares with != on object, which is a reference comparison. The guard skips the
            // write when the change came from the grid itself through InnerListSelectionChanged.
            if (newValue != this.InnerList.SelectedItem)
                this.InnerList.SelectedItem = newValue;
        }

        public object SelectedItems
        {
            get { return GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        private static void OnSelectedItemsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)obj).OnSelectedItemsChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnSelectedItemsChanged(object oldValue, object newValue)
        {
            // Edits to a notifying collection are replayed onto the grid by
            // SelectedItemsCollectionChanged. A collection that does not notify is only written to
            // from the grid and never read back.
            if (newValue is INotifyCollectionChanged)
                (newValue as INotifyCollectionChanged).CollectionChanged += SelectedItemsCollectionChanged;
        }

        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Detached so the grid's SelectionChanged, raised by the edits below, does not copy
            // items back into the collection that is still reporting its own change.
            this.InnerList.SelectionChanged -= this.InnerListSelectionChanged;

            // A Reset carries no item lists, so the whole grid selection is cleared. Items still
            // in the collection after the Reset are not selected again.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                this.InnerList.SelectedItems.Clear();
            else
            {
                // Replace actions supply both lists. For example, replacing A with B first
                // deselects A and then selects B.
                if (e.OldItems != null)
                    foreach (var item in e.OldItems)
                        this.InnerList.SelectedItems.Remove(item);

                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                        this.InnerList.SelectedItems.Add(item);
            }

            this.InnerList.SelectionChanged += this.InnerListSelectionChanged;
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        private static void OnSelectionModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)obj).OnSelectionModeChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnSelectionModeChanged(object oldValue, object newValue)
        {
            // Any value that is not a SelectionMode falls back to Single.
            var mode = newValue is SelectionMode 
                ? (SelectionMode) newValue 
                : SelectionMode.Single;

            this.InnerList.SelectionMode = mode;
        }
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }
        private static void OnPageSizeCount(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)obj).OnPageSizeChanged(args.OldValue, args.NewValue);
        }
        protected virtual void OnPageSizeChanged(object oldValue, object newValue)
        {
            // Unboxes the new size and passes it straight to the pager.
            pager.PageSize = (int)newValue;
        }

        public TableDefinitionCollection ChildTableDefinitions
        {
            // The getter reads the inner grid's own collection, not the stored dependency property
            // value.
            get { return this.InnerList.ChildTableDefinitions; }
            set { this.SetValue(ChildTableDefinitionsProperty, value); }
        }

		private static void OnHierarchyChildDataTemplateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			((GridViewEx)dependencyObject).OnHierarchyChildDataTemplateChanged((DataTemplate)args.NewValue);
		}

		private void OnHierarchyChildDataTemplateChanged(DataTemplate value)
        {
            // A null template is ignored, so the grid keeps whatever template it had.
            if (value == null)
			{
				return;
			}

			this.InnerList.HierarchyChildTemplate = value;  // set the DataTemplate to Children DataTemplate             
			// AutoExpandGroups is switched on whenever a non-null child template is applied.
			this.InnerList.AutoExpandGroups = true;
        }

        public DataTemplate HierarchyChildDataTemplate
        {
            get { return (DataTemplate)this.GetValue(HierarchyChildDataTemplateProperty); }
            set { this.SetValue(HierarchyChildDataTemplateProperty, value); }
        }

		private static void OnShowColumnHeadersPropertyChanged(DependencyObject dependencyObject,DependencyPropertyChangedEventArgs args)
		{
			((GridViewEx)dependencyObject).OnShowColumnHeadersPropertyChanged((bool)args.NewValue);
		}

		/// <summary>
		/// The header, footer, grid-line and row-details callbacks each copy the new value straight
		/// onto the inner grid's matching property, with no checks.
		/// </summary>
		private void OnShowColumnHeadersPropertyChanged(bool value)
        {
			this.InnerList.ShowColumnHeaders = value;
        }

        public bool ShowColumnHeaders
        {
            get { return (bool)this.GetValue(ShowColumnHeadersProperty); }
            set { this.SetValue(ShowColumnHeadersProperty, value); }
        }

		private static void OnShowColumnFootersChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			((GridViewEx)dependencyObject).OnShowColumnFootersChanged((bool)args.NewValue);
		}

		private void OnShowColumnFootersChanged(bool value)
        {
			this.InnerList.ShowColumnFooters = value;
        }

        public bool ShowColumnFooters
        {
            get { return (bool)this.GetValue(ShowColumnFootersProperty); }
            set { this.SetValue(ShowColumnFootersProperty, value); }
        }

        public bool AutoExpandChildren
        {
            get { return (bool)GetValue(AutoExpandChildrenProperty); }
            set { SetValue(AutoExpandChildrenProperty, value); }
        }
		private static void OnHierarchyChildTemplateSelectorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			((GridViewEx)dependencyObject).OnHierarchyChildTemplateSelectorChanged((DataTemplateSelector)args.NewValue);
		}

		private void OnHierarchyChildTemplateSelectorChanged(DataTemplateSelector value)
        {
            // A null selector is ignored, and as with the child template, any non-null selector
            // also turns on AutoExpandGroups.
            if (value == null)
			{
				return;
			}

			this.InnerList.HierarchyChildTemplateSelector = value;
			this.InnerList.AutoExpandGroups = true;
        }
        public DataTemplateSelector HierarchyChildTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(HierarchyChildTemplateSelectorProperty); }
            set { this.SetValue(HierarchyChildTemplateSelectorProperty, value); }
        }
        
        private static void OnContextMenuChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)dependencyObject).OnContextMenuChanged((FrameworkElement)args.NewValue);
        }
        
        private void OnContextMenuChanged(FrameworkElement value)
        {
            // Only a RadContextMenu is used; null or any other element is ignored.
            if (value == null || !(value is RadContextMenu))
                return;
            
            // This writes the same instance back to the same property, which raises no second
            // change, so this method does not run again.
            this.ContextMenu = value as RadContextMenu;
            this.ContextMenu.Opening += this.OnRadContextMenuOpening;
            // Attaching the menu to InnerList makes right-clicks on the grid open it.
            RadContextMenu.SetContextMenu(this.InnerList, this.ContextMenu);
        }
        
        private void OnRadContextMenuOpening(object sender, RadRoutedEventArgs e)
        {
            var menu = (RadContextMenu) sender;
            // A null row means the click landed outside any data row, for example on empty space
            // below the rows.
            var row = menu.GetClickedElement<GridViewRow>();
            
            if (row == null)
            {
                // In single mode the selection is cleared, and OnSelectedItemChanged passes the
                // null to the grid. A multiple selection is left unchanged.
                if (this.InnerList.SelectionMode == SelectionMode.Single)
                {
                    this.SelectedItem = null;
                }
                // Both paths set IsOpen themselves after adjusting the selection.
                menu.IsOpen = true;
                return;
            }

            menu.IsOpen = true;
            var cell = menu.GetClickedElement<GridViewCell>();

            // Single marks the clicked row as selected and current, Multiple adds it to the
            // existing selection, and Extended changes nothing. In both handled cases the clicked
            // cell, if there is one, becomes current.
            switch (this.InnerList.SelectionMode)
            {
                case SelectionMode.Single:
                    row.IsSelected = row.IsCurrent = true;
                    if (cell != null)
                        cell.IsCurrent = true;
                    break;

                case SelectionMode.Multiple:
                    row.IsSelected = true;
                    if (cell != null)
                        cell.IsCurrent = true;
                    break;
            }
        }

        public RadContextMenu ContextMenu
        {
            get { return (RadContextMenu)GetValue(ContextMenuPropery); }
            set { SetValue(ContextMenuPropery, value);}
        }

        public int FrozenColumnCount
        {
            get { return (int)GetValue(FrozenColumnCountProperty); }
            set { SetValue(FrozenColumnCountProperty, value); }
        }

        private static void OnFrozenColumnCount(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)obj).OnFrozenColumnCountChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnFrozenColumnCountChanged(object oldValue, object newValue)
        {
            this.InnerList.FrozenColumnCount = (int)newValue;
            this.InnerList.CanUserFreezeColumns = true;
        }

        public GridViewColumnCollection Columns
        {
            get { return this.InnerList.Columns; }
            set { this.SetValue(ColumnsProperty, value); }
        }

        public IEnumerable<ISortExpression> SortExpression
        {
            get { return (IEnumerable<ISortExpression>)GetValue(SortExpressionProperty); }
            set { SetValue(SortExpressionProperty, value); }
        }

        private static void OnSortExpressionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx) dependencyObject).SortExpressionChanged((IEnumerable<ISortExpression>)args.OldValue, (IEnumerable<ISortExpression>)args.NewValue); 
        }
        
        private void SortExpressionChanged(IEnumerable<ISortExpression> oldValue, IEnumerable<ISortExpression> newValue)
        {
            // A null list is ignored, so the combo box keeps its previous choices and visibility.
            if (newValue == null)
                return;

            this.ComboBoxSort.ItemsSource = newValue;
            this.ComboBoxSort.Visibility = Visibility.Visible;
            this.TextBlockSort.Visibility = Visibility.Visible;
            // Selects DefaultSort again in the new list; if DefaultSort is not among the new
            // choices the box may show no selection.
            this.ComboBoxSort.SelectedItem = this.DefaultSort;
        }

        public ISortExpression DefaultSort
        {
            get { return (ISortExpression)GetValue(DefaultSortProperty); }
            set { SetValue(DefaultSortProperty, value); }
        }

        private static void OnDefaultSortChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx) dependencyObject).DefaultSortChanged((ISortExpression)args.OldValue, (ISortExpression)args.NewValue); 
        }
        
        private void DefaultSortChanged(ISortExpression oldValue, ISortExpression newValue)
        {
            // A null default is ignored, so whatever sort was last applied stays in effect.
            if (newValue == null)
                return;

            this.ComboBoxSort.SelectedItem = newValue;
            // Sorts right away, but only when ItemsSource implements ISortedCollection.
            this.UpdateDataSourceSort(newValue);                
        }

        public object FilterExpression
        {
            get { return GetValue(FilterExpressionProperty); }
            set { SetValue(FilterExpressionProperty, value); }
        }

        private static void OnFilterExpressionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx) dependencyObject).FilterExpressionChanged(args.OldValue, args.NewValue); 
        }

        private void FilterExpressionChanged(object oldValue, object newValue)
        {
            // Subscribing to the new list comes before detaching from the old one. The two always
            // differ here, because the callback runs only on a change.
            if (newValue is INotifyCollectionChanged)
                (newValue as INotifyCollectionChanged).CollectionChanged += this.OnFilterCollectionChanged;

            if (oldValue is INotifyCollectionChanged)
                (oldValue as INotifyCollectionChanged).CollectionChanged -= this.OnFilterCollectionChanged;

            // A value that raises changes but is not enumerable is subscribed but never shown. A
            // new list clears the chosen filters, but the source is not filtered again until the
            // next FilterComboBoxSelectionChanged.
            if (newValue is IEnumerable)
            {
                this.FilterControl.ItemsSource = (IEnumerable) newValue;
                this.appliedFilters.Clear();
            }
        }
        
        private void OnFilterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The collection instance has not changed, so the dependency property raises nothing.
            // This sends PropertyChanged named "FilterExpression" to INotifyPropertyChanged
            // listeners whenever the list's contents change.
            RaisePropertyChanged(() => this.FilterExpression);
        }

        public DataTemplate ToolPaneCustomTemplate
        {
            get { return (DataTemplate) GetValue(ToolPaneCustomTemplateProperty); }
            set { SetValue(ToolPaneCustomTemplateProperty, value); }
        }

        private static void OnToolPaneCustomTemplateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx) dependencyObject).ToolPaneCustomTemplateChanged((DataTemplate) args.OldValue, (DataTemplate) args.NewValue); 
        }
        
        private void ToolPaneCustomTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            // Besides filling the custom tool pane, a non-null template keeps the search header
            // visible through GridViewEx_LayoutUpdated.
            this.ToolPaneCustomContent.ContentTemplate = newValue;
        }

        private static void OnGridLinesVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewEx)obj).OnGridLinesVisibilityChanged((GridLinesVisibility)args.OldValue, (GridLinesVisibility)args.NewValue);
        }

        protected virtual void OnGridLinesVisibilityChanged(GridLinesVisibility oldValue, GridLinesVisibility newValue)
        {
            this.InnerList.GridLinesVisibility = newValue;
        }

        public GridLinesVisibility GridLinesVisibility
        {
            get { return (GridLinesVisibility)GetValue(GridLinesVisibilityProperty); }
            set { SetValue(GridLinesVisibilityProperty, value); }
        }

		private static void OnRowDetailsTemplateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((GridViewEx)obj).OnRowDetailsTemplateChanged((DataTemplate)args.OldValue, (DataTemplate)args.NewValue);
		}

		protected virtual void OnRowDetailsTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
		{
			this.InnerList.RowDetailsTemplate = newValue;
		}

		public DataTemplate RowDetailsTemplate
		{
			get { return (DataTemplate)GetValue(RowDetailsTemplateProperty); }
			set { SetValue(RowDetailsTemplateProperty, value); }
		}

		private static void OnRowDetailsVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((GridViewEx)obj).OnRowDetailsVisibilityChanged((GridViewRowDetailsVisibilityMode)args.OldValue, (GridViewRowDetailsVisibilityMode)args.NewValue);
		}

		protected virtual void OnRowDetailsVisibilityChanged(GridViewRowDetailsVisibilityMode oldValue, GridViewRowDetailsVisibilityMode newValue)
		{
			this.InnerList.RowDetailsVisibilityMode = newValue;
		}

		public GridViewRowDetailsVisibilityMode RowDetailsVisibility
		{
			get { return (GridViewRowDetailsVisibilityMode)GetValue(RowDetailsVisibilityProperty); }
			set { SetValue(RowDetailsVisibilityProperty, value); }
		}

		private static void OnRowDetailsStyleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((GridViewEx)obj).OnRowDetailsStyleChanged((Style)args.OldValue, (Style)args.NewValue);
		}

		protected virtual void OnRowDetailsStyleChanged(Style oldValue, Style newValue)
		{
			this.InnerList.RowDetailsStyle = newValue;
		}

		public Style RowDetailsStyle
		{
			get { return (Style)GetValue(RowDetailsStyleProperty); }
			set { SetValue(RowDetailsStyleProperty, value); }
		}
        
        private void UpdateDataSourceSort(ISortExpression expression)
        {
            // Checks ItemsSource itself, not the page list the grid shows, so a paged view must
            // implement ISortedCollection for sorting to apply.
            var sortedCollection = this.ItemsSource as ISortedCollection;
            if (sortedCollection != null)
                sortedCollection.Sort(expression);
        }

        private void GroupComboBoxSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void SortComboBoxSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the first added item is used. A change that adds nothing, such as clearing the
            // selection, leaves the last sort in place.
            if (e.AddedItems.Count > 0)
            {
                var selected = e.AddedItems[0] as ISortExpression;
                this.UpdateDataSourceSort(selected);
            }
        }        

        private void OnBindingContextMenu(object sender, ValueConvertingEventArgs e)
        {
            
        }

        private void OnSelectFilterTemplate(object sender, ValueConvertingEventArgs e)
        {
            // Values that are not an IFilterExpression leave e.Result unchanged.
            var expression = e.Value as IFilterExpression;

            if (expression != null)
            {
                // A filter with no predicate gets the FilterExpression2 template; one with a
                // predicate gets FilterExpression1.
                if (expression.Predicate == null)
                    e.Result = this.Resources["FilterExpression2"] as DataTemplate;
                else
                    e.Result = this.Resources["FilterExpression1"] as DataTemplate;
            }
        }

        private void FilterComboBoxSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {            
            // Removal is applied before addition. For example, switching the combo box from A to B
            // changes the filters from [A] to [] to [B], and the source is then filtered with [B].
            if (e.RemovedItems.Count > 0)
            {
                var deselected = e.RemovedItems[0] as IFilterExpression;
                this.RemoveFilter(deselected);
            }

            if (e.AddedItems.Count > 0)
            {
                var selected = e.AddedItems[0] as IFilterExpression;
                this.ApplyFilter(selected);
            }

            // Runs even when neither list held an item, so the source is filtered again with the
            // current list.
            this.UpdateDataSourceFilter();
        }

        private void ApplyFilter(IFilterExpression filterExpression)
        {
            this.appliedFilters.Add(filterExpression);
        }

        private void RemoveFilter(IFilterExpression filterExpression)
        {
            this.appliedFilters.Remove(filterExpression);
        }

        private void UpdateDataSourceFilter()
        {
            // As with sorting, this checks ItemsSource itself and does nothing unless it
            // implements IFilteredCollection.
            var filteredColletion = this.ItemsSource as IFilteredCollection;
            if (filteredColletion != null)
                filteredColletion.FilterData(this.appliedFilters);
        }

        private void RadioButtonClick(object sender, RoutedEventArgs e)
        {
            // Updates appliedFilters only and does not call UpdateDataSourceFilter, so the change
            // reaches the source at the next FilterComboBoxSelectionChanged.
            var button = sender as ToggleButton;

            if (button != null)
            {
                var filter = button.DataContext as IFilterExpression;
                // A null IsChecked (the indeterminate state) is treated as unchecked, so the
                // filter is removed.
                if (button.IsChecked.HasValue && button.IsChecked.Value)
                    this.ApplyFilter(filter);
                else
                    this.RemoveFilter(filter);
            }
        }

        void GridViewEx_LayoutUpdated(object sender, EventArgs e)
        {
            // The header is hidden only when all three are null; an empty filter or sort list
            // still shows it.
            if(this.FilterExpression == null && this.SortExpression == null && this.ToolPaneCustomTemplate == null)
                this.SearchHeader.Visibility = Visibility.Collapsed;
            else
            {
                this.SearchHeader.Visibility = Visibility.Visible;
            }
        }

        private void SourcePageChanged(object sender, EventArgs e)
        {
            // Clears the selection so no item from the previous page stays selected. In single
            // mode, setting the grid's item to null also reaches SelectedItem through
            // InnerListSelectionChanged.
            if (this.InnerList.SelectionMode == SelectionMode.Multiple)
                this.InnerList.SelectedItems.Clear();
            else
                this.InnerList.SelectedItem = null;

            // The sender is the paged view. ToList takes a snapshot of the current page, so the
            // grid's rows do not follow later changes to the view until the next PageChanged.
            var curPage = ((IEnumerable) sender).Cast<object>().ToList();

            // For example, with PageSize 20: 7 rows on page 0 shows only Last, 7 rows on page 3
            // shows Numeric, and a full page of 20 shows Numeric, Text and Last.
            if (curPage.Count < this.PageSize)
            {
                if (this.pager.PageIndex == 0)
                        this.pager.DisplayMode = PagerDisplayModes.Last;
                else
                    this.pager.DisplayMode = PagerDisplayModes.Numeric;
            }
            else
            {
                this.pager.DisplayMode = PagerDisplayModes.Numeric | PagerDisplayModes.Text | PagerDisplayModes.Last;
            }

            // The grid is bound to the snapshot, not to the view itself.
            this.InnerList.ItemsSource = curPage;
        }

        private void OnRowLoaded(object sender, RowLoadedEventArgs e)
        {
            // Rows are expanded only while AutoExpandChildren is true when the row loads; turning
            // it on later does not change rows that are already loaded.
            if (!this.AutoExpandChildren)
                return;

            var row = e.Row as GridViewRow;
            // Applies only to hierarchical grids with at least one child table definition. A
            // loaded item that is not a GridViewRow is skipped.
            if (this.InnerList.ChildTableDefinitions != null &&
                this.InnerList.ChildTableDefinitions.Count > 0)
            {
                if (row == null) return;
                // Each row is opened, and IsExpandable is set to false so its expand toggle is no
                // longer offered.
                row.IsExpanded = true;
                row.IsExpandable = false;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the property name from the lambda body. For example, () =&gt;
        /// this.FilterExpression gives "FilterExpression". A body that is not a member access, such
        /// as a method call, raises nothing.
        /// </summary>
        protected void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            if (propertyExpression.Body is MemberExpression)
            {
                var memberExpression = propertyExpression.Body as MemberExpression;
                if (memberExpression == null)
                    throw new ArgumentException("at GridViewEx.RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression)\npropertyExpression is invalid");

                string propertyName = memberExpression.Member.Name;
                // The event is raised only when at least one handler is attached.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
