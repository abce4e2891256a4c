// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Navigation.dll): popup window.
using System;
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A window with the Silverlight popup behaviour: ShowDialog returns at once, Close only hides the
    /// window and raises Closed, so the same window can be shown again.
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
        /// Shows the window over the application's main window and returns at once.
        /// </summary>
        public new void ShowDialog()
        {
            var mainWindow = Application.Current != null ? Application.Current.MainWindow : null;
            if (mainWindow != null && mainWindow != this && mainWindow.IsVisible && this.Owner == null)
            {
                this.Owner = mainWindow;
            }

            this.Show();
        }

        /// <summary>
        /// Hides the window and raises Closed.
        /// </summary>
        public new void Close()
        {
            if (!this.IsVisible)
            {
                return;
            }

            this.Hide();
            var handler = this.Closed;
            if (handler != null)
            {
                handler(this, new WindowClosedEventArgs(this.DialogResult));
            }
        }

        /// <summary>
        /// Closing the window from its frame goes through Close, so the window stays reusable.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                e.Cancel = true;
                this.Close();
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
