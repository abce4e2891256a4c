/*
 * A Grid that puts its children into equal default cells, with Orientation choosing which count is
 * fixed. With Vertical, Rows is fixed, the column count is derived from the number of children and
 * the cells fill column by column; with Horizontal, Columns is fixed, the row count is derived and
 * the cells fill row by row. A change to Rows, Columns, Orientation or the bound child count, or a
 * child count change seen in LayoutUpdated, calls RedefineGrid. RedefineGrid resizes the column
 * and row definitions before it sets each child's Grid.Row and Grid.Column, because the placement
 * loops read the new definition counts. A separate converter divides a value by its parameter and
 * rounds the result up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Silverlight.Controls
{
  public class UniformGrid : Grid
  {
    public UniformGrid()
    {
      var binding = new Binding();
      binding.RelativeSource = new RelativeSource( RelativeSourceMode.Self );
      binding.Path = new PropertyPath( "Children.Count" );
      binding.Mode = BindingMode.OneWay;
      // Binds the grid to its own Children.Count, so a change in the bound value reaches the
      // shared change callback.
      SetBinding( ChildrenCountInternalProperty, binding );
      LayoutUpdated += new EventHandler( OnLayoutUpdated );
    }

    /// <summary>
    /// Not public; it exists only so its change callback can run RedefineGrid when the child count
    /// changes.
    /// </summary>
    internal static readonly DependencyProperty ChildrenCountInternalProperty = DependencyProperty.Register( "ChildrenCountInternal", typeof( int ), typeof( UniformGrid ), new PropertyMetadata( 0, OnLayoutDependentPropertyChanged ) );
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( int ), typeof( UniformGrid ), new PropertyMetadata( 1, OnLayoutDependentPropertyChanged ) );
    public static readonly DependencyProperty RowsProperty = DependencyProperty.Register( "Rows", typeof( int ), typeof( UniformGrid ), new PropertyMetadata( 1, OnLayoutDependentPropertyChanged ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( UniformGrid ), new PropertyMetadata( Orientation.Vertical, OnLayoutDependentPropertyChanged ) );

    public int Columns
    {
      get { return ( int )GetValue( ColumnsProperty ); }
      set { SetValue( ColumnsProperty, value ); }
    }

    public int Rows
    {
      get { return ( int )GetValue( RowsProperty ); }
      set { SetValue( RowsProperty, value ); }
    }

    public Orientation Orientation
    {
      get { return ( Orientation )GetValue( OrientationProperty ); }
      set { SetValue( OrientationProperty, value ); }
    }

    private static void OnLayoutDependentPropertyChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      var uniformGrid = sender as UniformGrid;
      if( uniformGrid == null )
        return;

      uniformGrid.RedefineGrid( true );
    }

    void RedefineGrid( bool invalidateMeasure )
    {
      UpdateColumnDefinitions();
      UpdateRowDefinitions();
      UpdateChildren();
      if( invalidateMeasure )
        InvalidateMeasure();
    }

    private void UpdateColumnDefinitions()
    {
      var desiredColumns = Columns;
      if( Orientation == Orientation.Vertical )
        desiredColumns = ( int )Math.Ceiling( Convert.ToDouble( Children.Count ) / Convert.ToDouble( Rows ) );

      var currentColumns = ColumnDefinitions.Count;

      if( desiredColumns < currentColumns )
      {
        // Definitions are removed from the end and added at the end, so existing definitions at
        // lower indexes stay in place.
        for( ; desiredColumns < currentColumns; currentColumns-- )
        {
          ColumnDefinitions.RemoveAt( currentColumns - 1 );
        }
      }
      else if( desiredColumns > currentColumns )
      {
        for( ; desiredColumns > currentColumns; currentColumns++ )
        {
          ColumnDefinitions.Add( new ColumnDefinition() );
        }
      }
    }

    private void UpdateRowDefinitions()
    {
      var desiredRows = Rows;
      if( Orientation == Orientation.Horizontal )
        desiredRows = ( int )Math.Ceiling( Convert.ToDouble( Children.Count ) / Convert.ToDouble( Columns ) );

      var currentRows = RowDefinitions.Count;

      if( desiredRows < currentRows )
      {
        for( ; desiredRows < currentRows; currentRows-- )
        {
          RowDefinitions.RemoveAt( currentRows - 1);
        }
      }
      else if( desiredRows > currentRows )
      {
        for( ; desiredRows > currentRows; currentRows++ )
        {
          RowDefinitions.Add( new RowDefinition() );
        }
      }
    }

    /// <summary>
    /// Walks the cells in fill order and assigns children in collection order, stopping as soon as
    /// the children run out. Example: Horizontal with 5 children and 2 columns gives 3 rows, so
    /// child 4 lands in row 2, column 0 and cell (2,1) stays empty.
    /// </summary>
    private void UpdateChildren()
    {
      var rowCount = RowDefinitions.Count;
      var columnCount = ColumnDefinitions.Count;

      var children = Children;
      var childCount = children.Count;
      var childIndex = 0;

      // Horizontal arrangement goes by row then by column
      // Vertical arrangement goes by column then by row
      if( Orientation == Orientation.Horizontal )
      {
        for( int rowIndex = 0; rowIndex < rowCount; rowIndex++ )
        {
          for( int columnIndex = 0; columnIndex < columnCount; columnIndex++ )
          {
            if( childIndex >= childCount )
              return;

            var child = children[ childIndex ];
            child.SetValue( Grid.RowProperty, rowIndex );
            child.SetValue( Grid.ColumnProperty, columnIndex );
            childIndex++;
          }
        }
      }
      else
      {
        // Example: Vertical with Rows 2 puts child 0 at (0,0), child 1 at (1,0) and child 2 at
        // (0,1).
        for( int columnIndex = 0; columnIndex < columnCount; columnIndex++ )
        {
          for( int rowIndex = 0; rowIndex < rowCount; rowIndex++ )
          {
            if( childIndex >= childCount )
              return;

            var child = children[ childIndex ];
            child.SetValue( Grid.RowProperty, rowIndex );
            child.SetValue( Grid.ColumnProperty, columnIndex );
            childIndex++;
          }
        }
      }
    }

    /// <summary>
    /// LayoutUpdated fires often, so the count seen last time is kept and the grid is only
    /// redefined when it differs. Example: going from 4 to 5 children triggers one redefinition,
    /// and later layout passes with 5 children do nothing.
    /// </summary>
    private int m_cachedLayoutChildrenCount;
    private void OnLayoutUpdated( object sender, EventArgs e )
    {
      var childrenCount = Children.Count;
      if( m_cachedLayoutChildrenCount != childrenCount )
      {
        m_cachedLayoutChildrenCount = childrenCount;
        RedefineGrid( true );
      }
    }
  }

  public class DividendDivisorToCeilingQuotientConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      var dividend = System.Convert.ToDouble( value );
      // With no parameter the divisor is 1, so the value is only rounded up; value 7 with
      // parameter 2 returns 4.0 as a double.
      var divisor = parameter == null ? 1 : System.Convert.ToDouble( parameter );
      return Math.Ceiling( dividend / divisor );
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }
}
