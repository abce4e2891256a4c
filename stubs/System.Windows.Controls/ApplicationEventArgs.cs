// Stand-in for the Silverlight application types WPF lacks: the unhandled-exception and update-check event
// arguments, the install state and the arguments of an out-of-browser window's Closing event.
using System.ComponentModel;

namespace System.Windows
{
    /// <summary>
    /// An exception no code handled; setting Handled keeps the application running.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            this.ExceptionObject = ex;
            this.Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void CheckAndDownloadUpdateCompletedEventHandler(object sender, CheckAndDownloadUpdateCompletedEventArgs e);

    /// <summary>
    /// The end of an update check: Error when it failed, else whether an update was downloaded.
    /// </summary>
    public sealed class CheckAndDownloadUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        public CheckAndDownloadUpdateCompletedEventArgs(bool updateAvailable, Exception error)
            : base(error, false, null)
        {
            this.UpdateAvailable = updateAvailable;
        }

        public bool UpdateAvailable { get; private set; }
    }

    public enum InstallState
    {
        NotInstalled,
        Installed,
        InstallFailed
    }

    /// <summary>
    /// Closing of an out-of-browser window; Cancel keeps it open where IsCancelable.
    /// </summary>
    public sealed class ClosingEventArgs : CancelEventArgs
    {
        public ClosingEventArgs(bool isCancelable)
        {
            this.IsCancelable = isCancelable;
        }

        public bool IsCancelable { get; private set; }
    }
}
