/*
 * Detects double clicks on one element by counting left-button presses that fall within a rolling
 * 300 ms window. Each press restarts a DispatcherTimer, and the timer's tick resets the count. A
 * press that arrives while the count is above zero raises DoubleClickEvent with the element as
 * sender.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brinotec.Client.Infrastructure
{
    public class DoubleClickHandler
    {
        private readonly UIElement element;
        private DispatcherTimer doubleClickTimer;
        private int clickCount;

        internal event MouseButtonEventHandler DoubleClickEvent;

        public DoubleClickHandler(UIElement element)
        {
            this.element = element;
            // Passing true for handledEventsToo makes presses that another handler already marked
            // handled still count toward a double click.
            this.element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(ElementMouseLeftButtonDown), true);
        }

        private void ElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartDoubleClickTime();

            // The count is not reset after a double click is raised. Presses at 0, 200 and 400 ms
            // therefore raise the event on both the second and the third press.
            if (clickCount > 0)
            {
                OnDoubleClick(e);
            }

            clickCount++;
        }

        /// <summary>
        /// Stops the previous timer and starts a fresh one. The window always runs 300 ms from the
        /// latest press, not from the first.
        /// </summary>
        private void StartDoubleClickTime()
        {
            if (doubleClickTimer != null)
            {
                doubleClickTimer.Stop();
            }

            doubleClickTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) }; // double click <300ms
            doubleClickTimer.Tick += DoubleClickTimerTick;
            doubleClickTimer.Start();
        }

        /// <summary>
        /// Fires only when 300 ms pass with no further press, ending the current click sequence.
        /// </summary>
        private void DoubleClickTimerTick(object sender, EventArgs e)
        {
            doubleClickTimer.Stop();
            clickCount = 0;
        }

        private void OnDoubleClick(MouseButtonEventArgs args)
        {
            if (DoubleClickEvent != null)
            {
                DoubleClickEvent(element, args);
            }
        }
    }
}
