// Stand-in for the analytics library's click manager: tells a double click from single clicks on a control.
using System;
using System.Windows.Input;

namespace Brinotec.Client.Analytics.Utilities
{
    /// <summary>
    /// Feed every click to HandleClick; a second click on the same sender within the interval raises
    /// DoubleClick once, and the next click starts over.
    /// </summary>
    public class ControlMouseClickManager
    {
        private readonly TimeSpan interval;
        private object lastSender;
        private DateTime lastClick;

        public ControlMouseClickManager(int doubleClickMilliseconds)
        {
            interval = TimeSpan.FromMilliseconds(doubleClickMilliseconds);
        }

        public event MouseButtonEventHandler DoubleClick;

        public void HandleClick(object sender, MouseButtonEventArgs e)
        {
            var now = DateTime.UtcNow;
            if (lastSender != null && ReferenceEquals(sender, lastSender) && now - lastClick <= interval)
            {
                lastSender = null;
                var handler = DoubleClick;
                if (handler != null)
                {
                    handler(sender, e);
                }
                return;
            }

            lastSender = sender;
            lastClick = now;
        }
    }
}
