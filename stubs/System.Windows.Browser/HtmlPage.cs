// Stand-in for Silverlight's System.Windows.Browser.HtmlPage: the WPF client runs outside any browser page,
// so navigation opens the system's browser, the plug-in element is the main window and there is no page script.
using System.Diagnostics;

namespace System.Windows.Browser
{
    /// <summary>
    /// The hosting page: its window and the element that holds the application.
    /// </summary>
    public static class HtmlPage
    {
        private static readonly HtmlWindow window = new HtmlWindow();
        private static readonly HtmlElement plugin = new HtmlElement();

        public static HtmlWindow Window
        {
            get { return window; }
        }

        public static HtmlElement Plugin
        {
            get { return plugin; }
        }
    }

    /// <summary>
    /// The browser window of the hosting page.
    /// </summary>
    public sealed class HtmlWindow
    {
        internal HtmlWindow()
        {
        }

        /// <summary>
        /// There is no page and so no script engine: nothing is run and null comes back.
        /// </summary>
        public object Eval(string code)
        {
            return null;
        }

        public void Navigate(Uri navigateToUri)
        {
            Navigate(navigateToUri, "_self");
        }

        /// <summary>
        /// Opens the address in the system's browser; with no page of its own, every target is a new
        /// browser window.
        /// </summary>
        public void Navigate(Uri navigateToUri, string target)
        {
            if (navigateToUri == null)
            {
                throw new ArgumentNullException("navigateToUri");
            }

            Process.Start(new ProcessStartInfo(navigateToUri.IsAbsoluteUri ? navigateToUri.AbsoluteUri : navigateToUri.OriginalString)
                          {
                              UseShellExecute = true
                          });
        }
    }

    /// <summary>
    /// The page element that holds the application.
    /// </summary>
    public sealed class HtmlElement
    {
        internal HtmlElement()
        {
        }

        /// <summary>
        /// Gives keyboard focus to the application, here its main window.
        /// </summary>
        public void Focus()
        {
            var application = Application.Current;
            if (application != null && application.MainWindow != null)
            {
                application.MainWindow.Activate();
            }
        }
    }
}
