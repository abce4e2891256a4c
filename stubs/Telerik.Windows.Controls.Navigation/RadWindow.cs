// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Navigation.dll): popup window.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A window with the Silverlight popup behaviour: ShowDialog returns at once and keeps the window it was
    /// opened over disabled until Close, Close only hides the window and raises Closed, so the same window
    /// can be shown again.
    /// </summary>
    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(RadWindow), new PropertyMetadata(null, OnHeaderChanged));

        public object Header
        {
            get { return this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The result the window was closed with; null until set.
        /// </summary>
        public new bool? DialogResult { get; set; }

        /// <summary>
        /// Raised after Close has hidden the window.
        /// </summary>
        public new event EventHandler<WindowClosedEventArgs> Closed;

        /// <summary>
        /// Shows the window over the active window (else the application's main window), which takes no
        /// input until Close, and returns at once.
        /// </summary>
        public new void ShowDialog()
        {
            var windows = Application.Current != null ? Application.Current.Windows.OfType<Window>() : Enumerable.Empty<Window>();
            var shownOver = windows.FirstOrDefault(w => w.IsActive && w != this) ?? (Application.Current != null ? Application.Current.MainWindow : null);
            if (shownOver != null && shownOver != this && shownOver.IsVisible && this.Owner == null)
            {
                this.Owner = shownOver;
            }

            if (this.Owner != null)
            {
                this.Owner.IsEnabled = false;
            }

            this.Show();
        }

        /// <summary>
        /// Hides the window, gives input back to the window it was shown over and raises Closed.
        /// </summary>
        public new void Close()
        {
            if (!this.IsVisible)
            {
                return;
            }

            if (this.Owner != null)
            {
                this.Owner.IsEnabled = true;
            }

            this.Hide();
            var handler = this.Closed;
            if (handler != null)
            {
                handler(this, new WindowClosedEventArgs(this.DialogResult));
            }
        }

        /// <summary>
        /// Closing the window from its frame runs the CancelCommand of its popup view model, which ends the
        /// popup through the popup service (that closes the window, through Close); a popup that has no cancel
        /// (the lock screen) stays. The window itself stays reusable.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                e.Cancel = true;
                var cancel = this.DataContext == null ? null : this.DataContext.GetType().GetProperty("CancelCommand");
                var command = cancel == null ? null : cancel.GetValue(this.DataContext, null) as ICommand;
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadWindow)d).Title = e.NewValue == null ? string.Empty : e.NewValue.ToString();
        }
    }

    /// <summary>
    /// The result a RadWindow was closed with.
    /// </summary>
    public class WindowClosedEventArgs : EventArgs
    {
        public WindowClosedEventArgs(bool? dialogResult)
        {
            this.DialogResult = dialogResult;
        }

        public bool? DialogResult { get; private set; }
    }
}
