// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.GridView.dll): grid columns.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A column of a RadGridView; PropertyChanged reports every change of its properties.
    /// </summary>
    public class GridViewColumn : DependencyObject, INotifyPropertyChanged
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true));

        public event PropertyChangedEventHandler PropertyChanged;

        public object Header
        {
            get { return this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)this.GetValue(IsVisibleProperty); }
            set { this.SetValue(IsVisibleProperty, value); }
        }

        public DataTemplate HeaderTemplate { get; set; }

        public DataTemplate CellTemplate { get; set; }

        /// <summary>
        /// Width is a plain double here. Telerik's column uses GridViewLength, so Auto or star
        /// widths cannot be set on this stub.
        /// </summary>
        public double Width { get; set; }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            this.RaisePropertyChanged(e.Property.Name);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A column whose cells show the value DataMemberBinding reads from the row's item.
    /// </summary>
    public class GridViewBoundColumnBase : GridViewColumn
    {
        private Binding dataMemberBinding;

        public Binding DataMemberBinding
        {
            get { return this.dataMemberBinding; }
            set
            {
                this.dataMemberBinding = value;
                this.RaisePropertyChanged("DataMemberBinding");
            }
        }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    /// <summary>
    /// A bound column that picks its values from ItemsSource.
    /// </summary>
    public class GridViewComboBoxColumn : GridViewBoundColumnBase
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(GridViewComboBoxColumn), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }

    /// <summary>
    /// A child table of a hierarchical RadGridView.
    /// </summary>
    public class GridViewTableDefinition : DependencyObject
    {
    }

    public class TableDefinitionCollection : ObservableCollection<GridViewTableDefinition>
    {
    }
}
