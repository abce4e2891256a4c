/*
 * Shows whether requests are pending by switching between the RequestsPending and
 * NoPendingRequests visual states each time the RequestsPending property changes. It also drives
 * the two timers inherited from IndicatorBase: pending requests start the main timer and stop the
 * kill timer, and the idle state starts the kill timer. A kill-timer tick reaches the base
 * handling only while that timer is enabled and no request is pending.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Xceed.Silverlight.ListBox
{
  [TemplateVisualState( Name = "RequestsPending", GroupName = "RequestStates" )]
  [TemplateVisualState( Name = "NoPendingRequests", GroupName = "RequestStates" )]
  public class LoadingIndicator : IndicatorBase
  {

    public static readonly DependencyProperty RequestsPendingProperty =
      DependencyProperty.Register(
        "RequestsPending",
        typeof( bool ),
        typeof( LoadingIndicator ),
        new PropertyMetadata( false, OnRequestsPendingChanged ) );

    public LoadingIndicator()
    {
      // IsTabStop isn't inherited
      this.DefaultStyleKey = typeof( LoadingIndicator );
      this.IsTabStop = false;
      // Applies the state for the default value false without transitions, so a new indicator
      // starts in NoPendingRequests with its kill timer running.
      this.UpdateRequestStates( false );
    }

    public bool RequestsPending
    {
      get
      {
        return ( bool )GetValue( LoadingIndicator.RequestsPendingProperty );
      }
      set
      {
        SetValue( LoadingIndicator.RequestsPendingProperty, value );
      }
    }

    private static void OnRequestsPendingChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      LoadingIndicator loadingIndicator = sender as LoadingIndicator;
      loadingIndicator.UpdateRequestStates( true );
    }

    internal override void OnKillTimerTick( object sender, EventArgs e )
    {
      DispatcherTimer killTimer = sender as DispatcherTimer;
      // Drops a tick that arrives after the timer was stopped, or while requests are pending
      // again.
      if( ( killTimer.IsEnabled == false ) || ( this.RequestsPending == true ) )
        return;

      base.OnKillTimerTick( sender, e );
    }

    protected void UpdateRequestStates( bool useTransitions )
    {
      if( this.RequestsPending )
      {
        VisualStateManager.GoToState( this, "RequestsPending", useTransitions );
        this.StartTimer();
        this.StopKillTimer();
      }
      else
      {
        VisualStateManager.GoToState( this, "NoPendingRequests", useTransitions );
        this.StartKillTimer();
      }
    }
  }
}
