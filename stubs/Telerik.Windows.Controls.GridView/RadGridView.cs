// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.GridView.dll): grid view.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    public enum GridLinesVisibility
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    /// <summary>
    /// A list of rows, one GridViewRow per item, each row showing one GridViewCell per column. RowLoaded
    /// and RowUnloaded follow the rows as they are made and dropped; SelectionChanged carries
    /// SelectionChangeEventArgs and is raised only for the grid's own selection. The layout settings
    /// (headers, footers, frozen columns, hierarchy, row details) are kept but not drawn.
    /// </summary>
    public class RadGridView : ListBox
    {
        public static readonly new RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangeEventArgs>), typeof(RadGridView));

        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        private readonly TableDefinitionCollection childTableDefinitions = new TableDefinitionCollection();

        public RadGridView()
        {
            this.AutoGenerateColumns = true;
            this.ShowColumnHeaders = true;
            this.CanUserFreezeColumns = true;
            this.GridLinesVisibility = GridLinesVisibility.Both;
        }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        public event EventHandler<RowUnloadedEventArgs> RowUnloaded;

        /// <summary>
        /// The items; any value that is not a sequence shows no rows.
        /// </summary>
        public new object ItemsSource
        {
            get { return base.ItemsSource; }
            set { base.ItemsSource = value as IEnumerable; }
        }

        public GridViewColumnCollection Columns
        {
            get { return this.columns; }
        }

        public TableDefinitionCollection ChildTableDefinitions
        {
            get { return this.childTableDefinitions; }
        }

        public bool AutoGenerateColumns { get; set; }

        public bool CanUserFreezeColumns { get; set; }

        public int FrozenColumnCount { get; set; }

        public bool ShowColumnHeaders { get; set; }

        public bool ShowColumnFooters { get; set; }

        public bool AutoExpandGroups { get; set; }

        public DataTemplate HierarchyChildTemplate { get; set; }

        public DataTemplateSelector HierarchyChildTemplateSelector { get; set; }

        public GridLinesVisibility GridLinesVisibility { get; set; }

        public DataTemplate RowDetailsTemplate { get; set; }

        public GridViewRowDetailsVisibilityMode RowDetailsVisibilityMode { get; set; }

        public Style RowDetailsStyle { get; set; }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewRow;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var row = element as GridViewRow;
            if (row == null)
            {
                return;
            }

            row.Fill(this.columns, item);
            var handler = this.RowLoaded;
            if (handler != null)
            {
                handler(this, new RowLoadedEventArgs(row));
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            var row = element as GridViewRow;
            var handler = this.RowUnloaded;
            if (row != null && handler != null)
            {
                handler(this, new RowUnloadedEventArgs(row));
            }
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            this.RaiseEvent(new SelectionChangeEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }
    }

    /// <summary>
    /// Items added to and removed from the selection of a RadGridView.
    /// </summary>
    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
        public SelectionChangeEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent)
        {
            this.RemovedItems = removedItems;
            this.AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }

        public IList RemovedItems { get; private set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum GridViewRowDetailsVisibilityMode
    {
        Collapsed,
        Visible,
        VisibleWhenSelected
    }

    /// <summary>
    /// A row made for an item of a RadGridView.
    /// </summary>
    public class RowLoadedEventArgs : EventArgs
    {
        public RowLoadedEventArgs(GridViewRow row)
        {
            this.Row = row;
        }

        public GridViewRow Row { get; private set; }
    }

    /// <summary>
    /// A row a RadGridView dropped.
    /// </summary>
    public class RowUnloadedEventArgs : EventArgs
    {
        public RowUnloadedEventArgs(GridViewRow row)
        {
            this.Row = row;
        }

        public GridViewRow Row { get; private set; }
    }
}
