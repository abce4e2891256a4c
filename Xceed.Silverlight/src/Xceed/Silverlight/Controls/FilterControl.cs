using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Silverlight.Compatibility;
using Xceed.Silverlight.Data;
using Xceed.Silverlight.Data.Controls;

namespace Xceed.Silverlight.Controls
{
#if !WINDOWS_PHONE
  [TemplateVisualState( GroupName = "LicensingStates", Name = "NotLicensed" )]
  [TemplateVisualState( GroupName = "LicensingStates", Name = "Licensed" )]
#endif
  public class FilterControl : Control
  {
    #region Constructors

    public FilterControl()
    {
      m_isLicensed = Xceed.Silverlight.Data.Controls.Licenser.Helper.GetIsLicensed();

      this.DefaultStyleKey = typeof( FilterControl );
      this.Loaded += OnLoaded;
      this.Unloaded += OnUnloaded;
      m_dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
      m_dispatcherTimer.Tick += new EventHandler( OnApplyDataSourceFilterExpressionTimerTick );
      m_dispatcherTimer.Interval = this.ApplyFilterInterval;

    }

    private void OnUnloaded( object sender, RoutedEventArgs e )
    {
      ChangeVisualState( false );
    }

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      ChangeVisualState( false );
    }

    #endregion

    #region Public Properties

    public TimeSpan ApplyFilterInterval
    {
      get
      {
        return ( TimeSpan )this.GetValue( ApplyFilterIntervalProperty );
      }
      set
      {
        this.SetValue( ApplyFilterIntervalProperty, value );
      }
    }

    //Called when ApplyFilterInterval is changed
    private static void OnApplyFilterIntervalChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterControl control = sender as FilterControl;
      if( control == null )
        return;

      if( control.m_dispatcherTimer == null )
        return;

      control.m_dispatcherTimer.Interval = ( TimeSpan )e.NewValue;

    }

    public Visibility ClearFilterButtonVisibility
    {
      get
      {
        return ( Visibility )this.GetValue( ClearFilterButtonVisibilityProperty );
      }
      set
      {
        this.SetValue( ClearFilterButtonVisibilityProperty, value );
      }
    }
    #endregion

    #region ClearFilterCommand Property

    ///<summary>
    /// Gets the Command invoked when the internal ClearFilter button is clicked. This property and its value are read-only.
    ///</summary>
    public System.Windows.Input.ICommand ClearFilterCommand
    {
      get
      {
        if( m_clearFilterCommand == null )
          m_clearFilterCommand = new Xceed.Silverlight.Utils.Command( this.ClearFilterExcecute, this.ClearFilterCanExecute );

        return m_clearFilterCommand;
      }
    }

    protected virtual bool ClearFilterCanExecute( object parameter )
    {
      return this.DataSourceFilterExpression != null;
    }

    protected virtual void ClearFilterExcecute( object parameter )
    {
      this.DataSourceFilterExpression = null;
      this.UIFilterExpression = null;
    }

    private Xceed.Silverlight.Utils.Command m_clearFilterCommand;

    #endregion

    #region FilterExpression Property

    public FilterExpressionBase UIFilterExpression
    {
      get
      {
        return ( FilterExpressionBase )this.GetValue( UIFilterExpressionProperty );
      }
      set
      {
        this.SetValue( UIFilterExpressionProperty, value );
      }
    }

    private static void OnUIFilterExpressionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterControl control = sender as FilterControl;
      if( control == null )
        return;

      control.OnUIFilterExpressionChanged( e.OldValue as FilterExpressionBase, e.NewValue as FilterExpressionBase );
    }

    #endregion

    #region DataViewFilterExpression Property

    public FilterExpressionBase DataSourceFilterExpression
    {
      get
      {
        return ( FilterExpressionBase )this.GetValue( DataSourceFilterExpressionProperty );
      }
      set
      {
        this.SetValue( DataSourceFilterExpressionProperty, value );
      }
    }

    private static void OnDataSourceFilterExpressionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterControl control = sender as FilterControl;
      if( control == null )
        return;

      control.OnDataSourceFilterExpressionChanged( e.OldValue as FilterExpressionBase, e.NewValue as FilterExpressionBase );
    }
    #endregion

    #region VisualStatesUpdate
    protected void ChangeVisualState()
    {
      ChangeVisualState( true );
    }

    protected void ChangeVisualState( bool useTransitions )
    {
      UpdateLicensingStates( useTransitions );
      this.ChangeVisualStateCore( useTransitions );
    }

    protected internal virtual void ChangeVisualStateCore( bool useTransitions )
    {
    }
    #endregion

    #region UIFilterExpression Property

    protected virtual void OnUIFilterExpressionChanged( FilterExpressionBase oldValue, FilterExpressionBase newValue )
    {
      m_lastFilterExpressionBase = newValue;

      if( newValue == null )
        this.OnApplyDataSourceFilterExpressionFromUIFilterExpressionBase( m_lastFilterExpressionBase );
      else
        m_dispatcherTimer.Start();

      if( m_clearFilterCommand != null )
        m_clearFilterCommand.RaiseCanExecuteChanged();
    }

    #endregion

    #region DataViewFilterExpression Property

    protected virtual void OnDataSourceFilterExpressionChanged( FilterExpressionBase oldValue, FilterExpressionBase newValue )
    {
      this.UIFilterExpression = this.DataSourceFilterExpression;

      if( m_clearFilterCommand != null )
        m_clearFilterCommand.RaiseCanExecuteChanged();
    }

    protected virtual void OnApplyDataSourceFilterExpressionFromUIFilterExpressionBase( FilterExpressionBase filterExpressionBase )
    {
      if( this.DataSourceFilterExpression != filterExpressionBase )
        this.DataSourceFilterExpression = filterExpressionBase;
    }

    private void OnApplyDataSourceFilterExpressionTimerTick( object sender, EventArgs e )
    {
      this.OnApplyDataSourceFilterExpressionFromUIFilterExpressionBase( m_lastFilterExpressionBase );

      m_dispatcherTimer.Stop();
      m_lastFilterExpressionBase = null;
    }
    #endregion

    #region LicensingState

    private void UpdateLicensingStates( bool useTransitions )
    {
      if( m_isLicensed )
        VisualStateManager.GoToState( this, "Licensed", useTransitions );
      else
        VisualStateManager.GoToState( this, "NotLicensed", useTransitions );
    }
    #endregion

    #region Dependency Properties

    ///<summary>
    /// ApplyFilterIntervalProperty for ApplyFilterInterval.	
    ///</summary>
    public static readonly DependencyProperty ApplyFilterIntervalProperty =
        DependencyProperty.Register( "ApplyFilterInterval", typeof( TimeSpan ), typeof( FilterControl ),
          new PropertyMetadata( TimeSpan.FromMilliseconds( 700 ), OnApplyFilterIntervalChanged ) );

    ///<summary>
    /// ClearFilterButtonVisibilityProperty for ClearFilterButtonVisibility.
    ///</summary>
    public static readonly DependencyProperty ClearFilterButtonVisibilityProperty =
        DependencyProperty.Register( "ClearFilterButtonVisibility", typeof( Visibility ), typeof( FilterControl ),
          new PropertyMetadata( Visibility.Visible ) );

    ///<summary>
    /// UIFilterExpressionProperty for UIFilterExpression.	
    ///</summary>
    public static readonly DependencyProperty UIFilterExpressionProperty =
        DependencyProperty.Register( "UIFilterExpression", typeof( FilterExpressionBase ), typeof( FilterControl ),
          new PropertyMetadata( null, OnUIFilterExpressionChanged ) );

    ///<summary>
    /// DataSourceFilterExpressionProperty for DataSourceFilterExpression.
    ///</summary>
    public static readonly DependencyProperty DataSourceFilterExpressionProperty =
        DependencyProperty.Register( "DataSourceFilterExpression", typeof( FilterExpressionBase ), typeof( FilterControl ),
          new PropertyMetadata( null, OnDataSourceFilterExpressionChanged ) );

    #endregion Dependency Properties

    #region private fields
    private System.Windows.Threading.DispatcherTimer m_dispatcherTimer;
    private FilterExpressionBase m_lastFilterExpressionBase;
    bool m_isLicensed = true;
    #endregion
  }
}
