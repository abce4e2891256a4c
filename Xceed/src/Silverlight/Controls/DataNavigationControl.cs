/*
 * Displays a list of navigation keys as clickable DataNavigationItem containers and wires each
 * container to one shared navigation command. Setting DataNavigationHost pulls the keys from the
 * host's configuration and takes the host's command. Keys then feeds ItemsSource, and each
 * generated container binds its Command to this control's NavigateToKeyCommand and its
 * CommandParameter to its own key. Mouse, focus and enabled changes update private flags that
 * drive the CommonStates and FocusStates visual groups. A flag read once in the constructor picks
 * the licensing state.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.Controls
{
  [TemplateVisualState( GroupName = "FocusStates", Name = "Unfocused" )]
  [TemplateVisualState( GroupName = "LicensingStates", Name = "Licensed" )]
  [TemplateVisualState( GroupName = "LicensingStates", Name = "NotLicensed" )]
  [TemplateVisualState( GroupName = "FocusStates", Name = "Focused" )]
  [TemplateVisualState( GroupName = "CommonStates", Name = "Normal" )]
  [TemplateVisualState( GroupName = "CommonStates", Name = "Disabled" )]
  [TemplateVisualState( GroupName = "CommonStates", Name = "MouseOver" )]
  public class DataNavigationControl : ItemsControl
  {
    public static readonly DependencyProperty DataNavigationConfigurationProperty = DependencyProperty.RegisterAttached( "DataNavigationConfiguration", typeof( DataNavigationConfiguration ), typeof( DataNavigationControl ), new PropertyMetadata( null ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( DataNavigationControl ), new PropertyMetadata( Orientation.Vertical ) );
    public static readonly DependencyProperty DataNavigationHostProperty = DependencyProperty.Register( "DataNavigationHost", typeof( IDataNavigationHost ), typeof( DataNavigationControl ), new PropertyMetadata( null, new PropertyChangedCallback( OnDataNavigationHostChanged ) ) );
    public static readonly DependencyProperty NavigateToKeyCommandProperty = DependencyProperty.Register( "NavigateToKeyCommand", typeof( ICommand ), typeof( DataNavigationControl ), new PropertyMetadata( null ) );
    /// <summary>
    /// Changing Keys passes the new list to ItemsSource through OnGroupsChanged, so the items shown
    /// are generated from the list the host's configuration returned.
    /// </summary>
    public static readonly DependencyProperty KeysProperty = DependencyProperty.Register( "Keys", typeof( IList ), typeof( DataNavigationControl ), new PropertyMetadata( null, new PropertyChangedCallback( OnGroupsChanged ) ) );

    private bool m_isFocused;
    private bool m_isMouseOver;
    private bool m_isLicensed = true;

    public DataNavigationControl()
    {
      // Read once per instance; within this class only UpdateLicensingStates reads it, to choose
      // between the Licensed and NotLicensed states.
      m_isLicensed = Licenser.Helper.GetIsLicensed();

      // In Standard mode a virtualizing items panel discards containers that scroll out of view
      // instead of recycling them, so each realized key gets a newly prepared container.
      VirtualizingStackPanel.SetVirtualizationMode( this, VirtualizationMode.Standard );

      this.DefaultStyleKey = typeof( DataNavigationControl );
      // Tab navigation skips the control itself, while the item containers keep their default
      // IsTabStop.
      this.IsTabStop = false;

      this.Loaded += new RoutedEventHandler( OnLoaded );
      this.Unloaded += new RoutedEventHandler( OnUnloaded );

      this.IsEnabledChanged += new DependencyPropertyChangedEventHandler( OnIsEnabledChanged );
    }

    public static DataNavigationConfiguration GetDataNavigationConfiguration( DependencyObject obj )
    {
      return ( DataNavigationConfiguration )obj.GetValue( DataNavigationConfigurationProperty );
    }

    public static void SetDataNavigationConfiguration( DependencyObject obj, DataNavigationConfiguration value )
    {
      obj.SetValue( DataNavigationConfigurationProperty, value );
    }

    /// <summary>
    /// The setter refreshes visual states only when the value actually changes, so repeated focus
    /// events that give the same result start no transitions.
    /// </summary>
    internal bool IsFocused
    {
      get
      {
        return m_isFocused;
      }
      set
      {
        if( m_isFocused != value )
        {
          m_isFocused = value;
          this.ChangeVisualState();
        }
      }
    }

    internal bool IsMouseOver
    {
      get
      {
        return m_isMouseOver;
      }
      set
      {
        if( m_isMouseOver != value )
        {
          m_isMouseOver = value;
          this.ChangeVisualState();
        }
      }
    }

    public Orientation Orientation
    {
      get
      {
        return ( Orientation )GetValue( OrientationProperty );
      }
      set
      {
        SetValue( OrientationProperty, value );
      }
    }

    public IDataNavigationHost DataNavigationHost
    {
      get
      {
        return ( IDataNavigationHost )GetValue( DataNavigationHostProperty );
      }
      set
      {
        SetValue( DataNavigationHostProperty, value );
      }
    }

    private static void OnDataNavigationHostChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      DataNavigationControl control = sender as DataNavigationControl;

      if( control == null )
      {
        return;
      }

      IDataNavigationHost newValue = e.NewValue as IDataNavigationHost;

      // The returned key list is kept as is, so a configuration that edits its own live key
      // collection still updates the items. Replacing the host's Configuration or its command is
      // only noticed when DataNavigationHost is set again.
      if( newValue != null )
      {
        // A host without a configuration gives null keys, which clears ItemsSource and removes all
        // items.
        control.Keys = ( newValue.Configuration != null ) ? newValue.Configuration.GetKeys() : null;
        control.NavigateToKeyCommand = newValue.NavigateToKeyCommand;
      }
      else
      {
        control.Keys = null;
        // With no host, the command is also cleared, so every container's Command binding resolves
        // to null and clicks do nothing.
        control.NavigateToKeyCommand = null;
      }
    }

    public ICommand NavigateToKeyCommand
    {
      get
      {
        return ( ICommand )GetValue( NavigateToKeyCommandProperty );
      }
      set
      {
        SetValue( NavigateToKeyCommandProperty, value );
      }
    }

    public IList Keys
    {
      get
      {
        return ( IList )GetValue( KeysProperty );
      }
      private set
      {
        SetValue( KeysProperty, value );
      }
    }

    /// <summary>
    /// Registered as the Keys change callback; it hands the new list, or null, to ItemsSource,
    /// which regenerates the containers.
    /// </summary>
    private static void OnGroupsChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      DataNavigationControl control = sender as DataNavigationControl;

      if( control == null )
      {
        return;
      }

      control.ItemsSource = e.NewValue as IList;
    }

    protected void ChangeVisualState()
    {
      ChangeVisualState( true );
    }

    /// <summary>
    /// Licensing is handled here rather than in ChangeVisualStateCore, so an override of the core
    /// method cannot drop it. The Loaded and Unloaded handlers call the core directly and leave the
    /// licensing group as it was.
    /// </summary>
    protected void ChangeVisualState( bool useTransitions )
    {
      UpdateLicensingStates( useTransitions );

      ChangeVisualStateCore( useTransitions );
    }

    /// <summary>
    /// Override point for derived controls; calling the base keeps the CommonStates and FocusStates
    /// groups updated.
    /// </summary>
    protected internal virtual void ChangeVisualStateCore( bool useTransitions )
    {
      UpdateCommonStates( useTransitions );
      UpdateFocusStates( useTransitions );
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      return new DataNavigationItem();
    }

    protected override void PrepareContainerForItemOverride( DependencyObject element, object item )
    {
      base.PrepareContainerForItemOverride( element, item );

      DataNavigationItem container = element as DataNavigationItem;

      // The command is bound to this control rather than copied, so a later NavigateToKeyCommand
      // change reaches every existing container.
      Binding commandBinding = new Binding();
      commandBinding.Source = this;
      commandBinding.Mode = BindingMode.OneWay;
      commandBinding.Path = new PropertyPath( "NavigateToKeyCommand" );

      // With no Source and no Path, the binding resolves to the container's DataContext itself,
      // which is set to the key just below. CommandParameter therefore equals the key; for
      // example, the item for "C" executes the command with "C".
      Binding commandParameterBinding = new Binding();
      commandParameterBinding.Mode = BindingMode.OneWay;

      container.DataContext = item;

      container.SetBinding( DataNavigationItem.CommandProperty, commandBinding );
      container.SetBinding( DataNavigationItem.CommandParameterProperty, commandParameterBinding );

      // Style and template are read from the host's configuration when each container is prepared;
      // a null host, null configuration or null values leave the defaults.
      DataNavigationConfiguration cfg = ( this.DataNavigationHost != null ) ? this.DataNavigationHost.Configuration : null;
      Style itemContainerStyle = null;
      DataTemplate itemTemplate = null;

      if( cfg != null )
      {
        itemContainerStyle = cfg.ItemContainerStyle;
        itemTemplate = cfg.ItemTemplate;
      }

      // Clearing removes any local value on this container, so it falls back to its default
      // appearance instead of keeping an earlier assignment.
      if( itemContainerStyle == null )
      {
        container.ClearValue( DataNavigationItem.StyleProperty );
      }
      else
      {
        container.Style = itemContainerStyle;
      }

      if( itemTemplate == null )
      {
        container.ClearValue( DataNavigationItem.ContentTemplateProperty );
      }
      else
      {
        container.ContentTemplate = itemTemplate;
      }
    }

    /// <summary>
    /// Virtual so derived controls can react to enabled changes; the base implementation
    /// re-evaluates all groups with transitions.
    /// </summary>
    protected virtual void OnIsEnabledChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      this.ChangeVisualState();
    }

    protected override void OnGotFocus( RoutedEventArgs e )
    {
      base.OnGotFocus( e );

      // determine whether or not the control is focused, do not use the IsFocused property
      this.IsFocused = FocusHelper.HasFocus( this );
    }

    protected override void OnLostFocus( RoutedEventArgs e )
    {
      base.OnLostFocus( e );

      // determine whether or not the control is focused, do not use the IsFocused property
      this.IsFocused = FocusHelper.HasFocus( this );
    }

    protected override void OnMouseEnter( MouseEventArgs e )
    {
      base.OnMouseEnter( e );

      // The flag setter only triggers a state change on a real transition, so repeated enter
      // events are harmless.
      this.IsMouseOver = true;
    }

    protected override void OnMouseLeave( MouseEventArgs e )
    {
      base.OnMouseLeave( e );

      this.IsMouseOver = false;
    }

    /// <summary>
    /// Applies the current states without animation, so the control shows the right state as soon
    /// as it appears.
    /// </summary>
    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      this.ChangeVisualStateCore( false );
    }

    private void OnUnloaded( object sender, RoutedEventArgs e )
    {
      this.ChangeVisualStateCore( false );
    }

    private void UpdateLicensingStates( bool useTransitions )
    {
      if( m_isLicensed )
      {
        VisualStateManager.GoToState( this, "Licensed", useTransitions );
      }
      else
      {
        VisualStateManager.GoToState( this, "NotLicensed", useTransitions );
      }
    }

    private void UpdateCommonStates( bool useTransitions )
    {
      // Disabled takes precedence over hover: a disabled control under the pointer stays in
      // Disabled, and MouseOver applies only when enabled.
      if( !this.IsEnabled )
      {
        VisualStateManager.GoToState( this, "Disabled", useTransitions );
      }
      else if( this.IsMouseOver )
      {
        VisualStateManager.GoToState( this, "MouseOver", useTransitions );
      }
      else
      {
        VisualStateManager.GoToState( this, "Normal", useTransitions );
      }
    }

    private void UpdateFocusStates( bool useTransitions )
    {
      if( this.IsFocused )
      {
        VisualStateManager.GoToState( this, "Focused", useTransitions );
      }
      else
      {
        VisualStateManager.GoToState( this, "Unfocused", useTransitions );
      }
    }
  }
}
