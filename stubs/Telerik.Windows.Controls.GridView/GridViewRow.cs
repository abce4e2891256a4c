// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.GridView.dll): grid rows and cells.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The row of one item: a horizontal line of cells, one per visible column. Without columns the row
    /// shows the item itself.
    /// </summary>
    public class GridViewRow : ListBoxItem
    {
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            "IsExpanded", typeof(bool), typeof(GridViewRow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register(
            "IsExpandable", typeof(bool), typeof(GridViewRow), new PropertyMetadata(true));

        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register(
            "IsCurrent", typeof(bool), typeof(GridViewRow), new PropertyMetadata(false));

        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set { this.SetValue(IsExpandedProperty, value); }
        }

        public bool IsExpandable
        {
            get { return (bool)this.GetValue(IsExpandableProperty); }
            set { this.SetValue(IsExpandableProperty, value); }
        }

        public bool IsCurrent
        {
            get { return (bool)this.GetValue(IsCurrentProperty); }
            set { this.SetValue(IsCurrentProperty, value); }
        }

        internal void Fill(GridViewColumnCollection columns, object item)
        {
            if (columns.Count == 0)
            {
                return;
            }

            var line = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var column in columns)
            {
                if (column.IsVisible)
                {
                    line.Children.Add(new GridViewCell(column, item));
                }
            }

            this.Content = line;
        }
    }

    /// <summary>
    /// The cell of one column in a row: the column's cell template applied to the item, or else the
    /// value its DataMemberBinding reads from the item.
    /// </summary>
    public class GridViewCell : ContentControl
    {
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register(
            "IsCurrent", typeof(bool), typeof(GridViewCell), new PropertyMetadata(false));

        public GridViewCell(GridViewColumn column, object item)
        {
            this.Column = column;
            this.DataContext = item;
            if (column.Width > 0)
            {
                this.Width = column.Width;
            }

            if (column.CellTemplate != null)
            {
                this.ContentTemplate = column.CellTemplate;
                this.Content = item;
            }
            else if (column is GridViewBoundColumnBase bound && bound.DataMemberBinding != null)
            {
                this.SetBinding(ContentProperty, bound.DataMemberBinding);
            }
        }

        public GridViewColumn Column { get; private set; }

        public bool IsCurrent
        {
            get { return (bool)this.GetValue(IsCurrentProperty); }
            set { this.SetValue(IsCurrentProperty, value); }
        }
    }
}
