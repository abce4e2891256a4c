// Stand-in for Silverlight's System.Windows.Deployment and its Dispatcher: Current.Dispatcher hands on to the WPF
// dispatcher of the application's user-interface thread.
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// The running application's deployment; its Dispatcher runs work on the user-interface thread.
    /// </summary>
    public sealed class Deployment
    {
        private static readonly Deployment current = new Deployment();

        private readonly Lazy<Dispatcher> ownDispatcher = new Lazy<Dispatcher>(StartUserInterfaceThread);

        private Deployment()
        {
        }

        public static Deployment Current
        {
            get { return current; }
        }

        /// <summary>
        /// The WPF application's dispatcher; while no WPF Application runs (a program without a window, such as a
        /// test), the dispatcher of a user-interface thread of the deployment's own, as Silverlight always has one.
        /// </summary>
        public DeploymentDispatcher Dispatcher
        {
            get { return new DeploymentDispatcher(ApplicationDispatcher() ?? this.ownDispatcher.Value); }
        }

        private static Dispatcher ApplicationDispatcher()
        {
            try
            {
                return RunningApplicationDispatcher();
            }
            catch (IO.FileNotFoundException)
            {
                // No PresentationFramework (Mono): no WPF Application can run.
                return null;
            }
        }

        /// <summary>
        /// Apart, so that only this method needs PresentationFramework when it is compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher RunningApplicationDispatcher()
        {
            var application = Application.Current;
            return application != null ? application.Dispatcher : null;
        }

        private static Dispatcher StartUserInterfaceThread()
        {
            Dispatcher dispatcher = null;
            using (var started = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    started.Set();
                    System.Windows.Threading.Dispatcher.Run();
                });
                thread.IsBackground = true;
                thread.Name = "Deployment user-interface thread";
                thread.Start();
                started.WaitOne();
            }

            return dispatcher;
        }
    }

    /// <summary>
    /// Silverlight's Dispatcher: queues work on its thread. It posts through BeginInvoke(priority, method), the form
    /// every WPF implementation has (Mono's WindowsBase lacks BeginInvoke(method, args), which a lambda binds to).
    /// </summary>
    public sealed class DeploymentDispatcher
    {
        private readonly Dispatcher dispatcher;

        internal DeploymentDispatcher(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            return this.dispatcher.BeginInvoke(DispatcherPriority.Normal, a);
        }
    }
}
