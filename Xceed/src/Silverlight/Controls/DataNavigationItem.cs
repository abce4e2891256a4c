/*
 * Renders one navigation key as a button-like control that raises Click and runs its Command when
 * the left button is pressed and released over it. Pressing captures the mouse and marks the item
 * pressed. Moving while captured keeps that mark only while the pointer stays inside the item's
 * bounds. Releasing frees the capture and fires the click if the item was still pressed. A click
 * raises the Click event first and then executes Command with CommandParameter if CanExecute
 * allows. Focus, hover and enabled changes drive the CommonStates and FocusStates visual groups.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Silverlight.Controls
{
  [TemplateVisualState( GroupName = "FocusStates", Name = "Focused" )]
  [TemplateVisualState( GroupName = "CommonStates", Name = "Disabled" )]
  [TemplateVisualState( GroupName = "CommonStates", Name = "Normal" )]
  [TemplateVisualState( GroupName = "CommonStates", Name = "MouseOver" )]
  [TemplateVisualState( GroupName = "FocusStates", Name = "Unfocused" )]
  public class DataNavigationItem : Control
  {
    /// <summary>
    /// When the item is generated by DataNavigationControl, this is bound to that control's
    /// NavigateToKeyCommand, and CommandParameter is bound to the item's key.
    /// </summary>
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register( "Command", typeof( ICommand ), typeof( DataNavigationItem ), new PropertyMetadata( null ) );
    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register( "CommandParameter", typeof( object ), typeof( DataNavigationItem ), new PropertyMetadata( null ) );
    /// <summary>
    /// Control does not define ContentTemplate, so the item declares its own; DataNavigationControl
    /// sets or clears it on each container it prepares.
    /// </summary>
    public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register( "ContentTemplate", typeof( DataTemplate ), typeof( DataNavigationItem ), new PropertyMetadata( null ) );

    public event MouseButtonEventHandler Click;

    private bool m_isFocused;
    private bool m_isMouseOver;

    /// <summary>
    /// Tracked privately: m_isMouseCaptured records whether CaptureMouse succeeded, and m_isPressed
    /// records whether a release would currently count as a click.
    /// </summary>
    private bool m_isMouseCaptured;
    private bool m_isPressed;

    public DataNavigationItem()
    {
      this.DefaultStyleKey = typeof( DataNavigationItem );

      this.Loaded += new RoutedEventHandler( OnLoaded );
      this.Unloaded += new RoutedEventHandler( OnUnloaded );

      this.IsEnabledChanged += new DependencyPropertyChangedEventHandler( OnIsEnabledChanged );
    }

    public ICommand Command
    {
      get
      {
        return ( ICommand )GetValue( CommandProperty );
      }
      set
      {
        SetValue( CommandProperty, value );
      }
    }

    public object CommandParameter
    {
      get
      {
        return GetValue( CommandParameterProperty );
      }
      set
      {
        SetValue( CommandParameterProperty, value );
      }
    }

    public DataTemplate ContentTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( ContentTemplateProperty );
      }
      set
      {
        SetValue( ContentTemplateProperty, value );
      }
    }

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

    internal void ChangeVisualState()
    {
      ChangeVisualState( true );
    }

    internal bool GoToState( bool useTransitions, string stateName )
    {
      return VisualStateManager.GoToState( this, stateName, useTransitions );
    }

    /// <summary>
    /// Updates both visual groups; the parameterless overload uses transitions, while the load
    /// handlers pass false so no animation plays on first display.
    /// </summary>
    protected internal virtual void ChangeVisualState( bool useTransitions )
    {
      UpdateCommonStates( useTransitions );
      UpdateFocusStates( useTransitions );
    }

    /// <summary>
    /// Click handlers run before the command, and both run from the mouse-up handler with the
    /// button-up event args.
    /// </summary>
    protected virtual void OnClick( MouseButtonEventArgs e )
    {
      if( this.Click != null )
      {
        this.Click( this, e );
      }

      this.ExecuteCommand();
    }

    /// <summary>
    /// A null command is ignored, and CanExecute guards Execute with the same parameter, so a
    /// command that reports false for a key does nothing for that item.
    /// </summary>
    protected virtual void ExecuteCommand()
    {
      ICommand command = this.Command;

      if( command == null )
      {
        return;
      }

      object parameter = this.CommandParameter;

      if( command.CanExecute( parameter ) )
      {
        command.Execute( parameter );
      }
    }

    protected virtual void OnLoaded()
    {
    }

    protected virtual void OnUnloaded()
    {
    }

    protected virtual void OnIsEnabledChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      this.ChangeVisualState();
    }

    protected override void OnGotFocus( RoutedEventArgs e )
    {
      base.OnGotFocus( e );

      // determine whether or not the item is focused, do not use the IsFocused property
      this.IsFocused = Xceed.Silverlight.Utils.FocusHelper.HasFocus( this );
    }

    protected override void OnLostFocus( RoutedEventArgs e )
    {
      base.OnLostFocus( e );

      // determine whether or not the item is focused, do not use the IsFocused property
      this.IsFocused = Xceed.Silverlight.Utils.FocusHelper.HasFocus( this );
    }

    protected override void OnMouseEnter( MouseEventArgs e )
    {
      base.OnMouseEnter( e );

      this.IsMouseOver = true;
    }

    protected override void OnMouseLeave( MouseEventArgs e )
    {
      base.OnMouseLeave( e );

      this.IsMouseOver = false;
    }

    protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
    {
      base.OnMouseLeftButtonDown( e );

      // Input already handled by another element is ignored. A disabled item clears IsPressed and
      // leaves the event unhandled.
      if( e.Handled == false )
      {
        if( this.IsEnabled )
        {
          e.Handled = true;

          this.CaptureMouseInternal();

          // The item counts as pressed only if capture succeeded, so when CaptureMouse fails the
          // following release produces no click.
          this.IsPressed = this.IsMouseCaptured;
        }
        else
        {
          this.IsPressed = false;
        }
      }
    }

    protected override void OnMouseLeftButtonUp( MouseButtonEventArgs e )
    {
      base.OnMouseLeftButtonUp( e );

      if( e.Handled == false )
      {
        // The pressed value is saved before the finally block resets it, because the click
        // decision depends on the state at release time.
        bool isPressed = this.IsPressed;

        // The finally block makes IsPressed return to false even if releasing capture throws, so a
        // stale press cannot turn a later release into a click.
        try
        {
          this.ReleaseMouseCaptureInternal();
        }
        finally
        {
          this.IsPressed = false;
        }

        if( this.IsEnabled )
        {
          e.Handled = true;

          // Example: press inside, drag out to X = -5 (IsPressed false), drag back in to X = 10
          // (true), then release, and the click fires. Releasing while still outside fires no
          // click.
          if( isPressed )
          {
            this.OnClick( e );
          }
        }
      }
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      // The check runs only while captured and enabled, so hovering without pressing never sets
      // IsPressed.
      if( this.IsMouseCaptured && this.IsEnabled )
      {
        this.IsPressed = this.IsValidMousePosition( e.GetPosition( this ) );
      }
    }

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      ChangeVisualState( false );
      // Visual states are applied before the virtual OnLoaded hook, so an override sees the item
      // already in its current state.
      OnLoaded();
    }

    private void OnUnloaded( object sender, RoutedEventArgs e )
    {
      ChangeVisualState( false );
      OnUnloaded();
    }

    private void UpdateCommonStates( bool useTransitions )
    {
      if( !this.IsEnabled )
      {
        this.GoToState( useTransitions, "Disabled" );
      }
      else if( this.IsMouseOver )
      {
        this.GoToState( useTransitions, "MouseOver" );
      }
      else
      {
        this.GoToState( useTransitions, "Normal" );
      }
    }

    private void UpdateFocusStates( bool useTransitions )
    {
      if( this.IsFocused )
      {
        this.GoToState( useTransitions, "Focused" );
      }
      else
      {
        this.GoToState( useTransitions, "Unfocused" );
      }
    }

    private void CaptureMouseInternal()
    {
      if( !this.IsMouseCaptured )
      {
        this.IsMouseCaptured = this.CaptureMouse();
      }
    }

    private void ReleaseMouseCaptureInternal()
    {
      this.ReleaseMouseCapture();
      this.IsMouseCaptured = false;
    }

    private bool IsValidMousePosition( Point pos )
    {
      // Bounds are inclusive: for ActualWidth 40, X from 0 to 40 counts as inside, while -0.5 or
      // 40.5 does not.
      return ( ( pos.X >= 0.0 ) && ( pos.X <= this.ActualWidth ) && ( pos.Y >= 0.0 ) && ( pos.Y <= this.ActualHeight ) );
    }

    private bool IsMouseCaptured
    {
      get
      {
        return m_isMouseCaptured;
      }
      set
      {
        if( m_isMouseCaptured != value )
        {
          m_isMouseCaptured = value;
        }
      }
    }

    private bool IsPressed
    {
      get
      {
        return m_isPressed;
      }
      set
      {
        if( m_isPressed != value )
        {
          m_isPressed = value;
        }
      }
    }
  }
}
