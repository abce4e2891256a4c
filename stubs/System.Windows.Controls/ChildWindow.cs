// Stand-in for Silverlight's System.Windows.Controls.ChildWindow: a WPF window owned by the main window, closed by
// setting DialogResult.
namespace System.Windows.Controls
{
    /// <summary>
    /// A popup window over the application; Show opens it and setting DialogResult closes it.
    /// </summary>
    public class ChildWindow : Window
    {
        private bool? dialogResult;

        public ChildWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
            this.SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>
        /// True for OK, false for Cancel; setting it closes the window.
        /// </summary>
        public new bool? DialogResult
        {
            get { return this.dialogResult; }
            set
            {
                this.dialogResult = value;
                this.Close();
            }
        }

        /// <summary>
        /// Opens the window over the application's main window and returns at once.
        /// </summary>
        public new void Show()
        {
            var application = Application.Current;
            if (this.Owner == null && application != null && application.MainWindow != null
                && application.MainWindow != this && application.MainWindow.IsVisible)
            {
                this.Owner = application.MainWindow;
            }

            base.Show();
        }
    }
}
