// Stand-in for Silverlight's System.Windows.Deployment: Current.Dispatcher hands on to the WPF dispatcher of the
// application's user-interface thread.
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// The running application's deployment; its Dispatcher runs work on the user-interface thread.
    /// </summary>
    public sealed class Deployment
    {
        private static readonly Deployment current = new Deployment();

        /// <summary>
        /// Used only while no WPF Application exists: the dispatcher of the thread that first asked
        /// for the deployment.
        /// </summary>
        private readonly Dispatcher startDispatcher;

        private Deployment()
        {
            this.startDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher
        {
            get
            {
                var application = Application.Current;
                return application != null ? application.Dispatcher : this.startDispatcher;
            }
        }
    }
}
