/*
 * Clicks a button automatically once the mouse has rested on it for HoverTimeDelay milliseconds.
 * OnAttached hooks MouseEnter and MouseLeave and gets or creates the button's automation peer.
 * MouseEnter starts a fresh DispatcherTimer, MouseLeave stops and drops it, and the first Tick
 * stops it and invokes the button through the peer's Invoke pattern. The hoverTimer field is the
 * only link between the three handlers, so leaving before the tick cancels the click.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class ButtonBaseHoverBehavior : Behavior<System.Windows.Controls.Primitives.ButtonBase>
    {
        private System.Windows.Controls.Primitives.ButtonBase target;
        private AutomationPeer peer;
        private DispatcherTimer hoverTimer;

        /// <summary>
        /// Registered with no metadata, so the 300 ms default comes from the constructor rather
        /// than the property system.
        /// </summary>
        private static readonly DependencyProperty HoverTimeDelayProperty =
            DependencyProperty.Register("HoverTimeDelay",
            typeof(int), typeof(ButtonBaseHoverBehavior), null);

        public ButtonBaseHoverBehavior()
        {
            HoverTimeDelay = 300;
        }

        public int HoverTimeDelay
        {
            get
            {
                return (int)this.GetValue(HoverTimeDelayProperty);
            }
            set
            {
                this.SetValue(HoverTimeDelayProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            target = this.AssociatedObject;
            target.MouseEnter += AssociatedObject_MouseEnter;
            target.MouseLeave += AssociatedObject_MouseLeave;

            // An existing peer is reused if one is found; otherwise one is created, so that the
            // tick can reach the Invoke pattern.
            peer = FrameworkElementAutomationPeer.FromElement(target);
            if (peer == null)
                peer = FrameworkElementAutomationPeer.CreatePeerForElement(target);

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            target.MouseEnter -= AssociatedObject_MouseEnter;
            target.MouseLeave -= AssociatedObject_MouseLeave;
            target = null;
            peer = null;
        }


        private void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new timer is made on each enter. With the default of 300 the tick arrives about
            // 0.3 seconds later, on the UI dispatcher.
            hoverTimer = new DispatcherTimer();
            hoverTimer.Interval = TimeSpan.FromMilliseconds(HoverTimeDelay);
            hoverTimer.Tick += hoverTimer_Tick;
            hoverTimer.Start();
        }

        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {

            if (hoverTimer != null && hoverTimer.IsEnabled)
            {
                hoverTimer.Stop();
                hoverTimer = null;
            }
        }

        void hoverTimer_Tick(object sender, EventArgs e)
        {
            // Stopping and clearing the timer before invoking makes the click happen once per
            // hover.
            if (hoverTimer != null && hoverTimer.IsEnabled)
            {
                hoverTimer.Stop();
                hoverTimer = null;
                // A null peer or a peer without the Invoke pattern means no click.
                var invoker = peer != null ? peer.GetPattern(PatternInterface.Invoke) as System.Windows.Automation.Provider.IInvokeProvider : null;
                if (invoker != null)
                    invoker.Invoke();
            }
        }
    }
}
