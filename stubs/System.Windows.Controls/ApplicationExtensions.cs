// Stand-in for the members Silverlight's Application has and WPF's lacks: the out-of-browser state, the plug-in
// host, the update check and install, and the UnhandledException, CheckAndDownloadUpdateCompleted and
// InstallStateChanged events. The WPF client is a desktop program: it runs out of browser and is installed.
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// The plug-in host of the application.
    /// </summary>
    public sealed class SilverlightHost
    {
        private Uri source;

        internal SilverlightHost()
        {
        }

        /// <summary>
        /// Where the application was started from: the browser application's address when it has one,
        /// else the address the client's start sets.
        /// </summary>
        public Uri Source
        {
            get { return this.source ?? BrowserInteropHelper.Source; }
            set { this.source = value; }
        }
    }

    /// <summary>
    /// An application event that WPF does not have: += adds a handler and -= removes it.
    /// </summary>
    public sealed class ApplicationEvent<THandler> where THandler : Delegate
    {
        internal THandler Handlers { get; private set; }

        public static ApplicationEvent<THandler> operator +(ApplicationEvent<THandler> applicationEvent, THandler handler)
        {
            applicationEvent.Handlers = (THandler)Delegate.Combine(applicationEvent.Handlers, handler);
            return applicationEvent;
        }

        public static ApplicationEvent<THandler> operator -(ApplicationEvent<THandler> applicationEvent, THandler handler)
        {
            applicationEvent.Handlers = (THandler)Delegate.Remove(applicationEvent.Handlers, handler);
            return applicationEvent;
        }
    }

    public static class ApplicationExtensions
    {
        private sealed class State
        {
            public readonly SilverlightHost Host = new SilverlightHost();
            public ApplicationEvent<EventHandler<ApplicationUnhandledExceptionEventArgs>> UnhandledException = new ApplicationEvent<EventHandler<ApplicationUnhandledExceptionEventArgs>>();
            public ApplicationEvent<CheckAndDownloadUpdateCompletedEventHandler> CheckAndDownloadUpdateCompleted = new ApplicationEvent<CheckAndDownloadUpdateCompletedEventHandler>();
            public ApplicationEvent<EventHandler> InstallStateChanged = new ApplicationEvent<EventHandler>();
        }

        private static readonly ConditionalWeakTable<Application, State> states = new ConditionalWeakTable<Application, State>();

        private static State StateOf(Application application)
        {
            return states.GetValue(application, Attach);
        }

        /// <summary>
        /// An exception the dispatcher of the user-interface thread did not see handled is offered to
        /// the UnhandledException handlers; Handled set by them keeps the application running.
        /// </summary>
        private static State Attach(Application application)
        {
            var state = new State();
            application.DispatcherUnhandledException += (sender, e) =>
            {
                var handlers = state.UnhandledException.Handlers;
                if (handlers != null)
                {
                    var args = new ApplicationUnhandledExceptionEventArgs(e.Exception, e.Handled);
                    handlers(sender, args);
                    e.Handled = args.Handled;
                }
            };
            return state;
        }

        extension(Application application)
        {
            public bool IsRunningOutOfBrowser
            {
                get { return true; }
            }

            public InstallState InstallState
            {
                get { return InstallState.Installed; }
            }

            public SilverlightHost Host
            {
                get { return StateOf(application).Host; }
            }

            public ApplicationEvent<EventHandler<ApplicationUnhandledExceptionEventArgs>> UnhandledException
            {
                get { return StateOf(application).UnhandledException; }
                set { StateOf(application).UnhandledException = value; }
            }

            public ApplicationEvent<CheckAndDownloadUpdateCompletedEventHandler> CheckAndDownloadUpdateCompleted
            {
                get { return StateOf(application).CheckAndDownloadUpdateCompleted; }
                set { StateOf(application).CheckAndDownloadUpdateCompleted = value; }
            }

            public ApplicationEvent<EventHandler> InstallStateChanged
            {
                get { return StateOf(application).InstallStateChanged; }
                set { StateOf(application).InstallStateChanged = value; }
            }

            /// <summary>
            /// The client's assemblies are the installed program itself and there is no package to
            /// download: the check ends, on the user-interface thread, with no update available.
            /// </summary>
            public void CheckAndDownloadUpdateAsync()
            {
                var state = StateOf(application);
                application.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    var handlers = state.CheckAndDownloadUpdateCompleted.Handlers;
                    if (handlers != null)
                    {
                        handlers(application, new CheckAndDownloadUpdateCompletedEventArgs(false, null));
                    }
                }));
            }

            /// <summary>
            /// The program is already installed: nothing is installed and the install state stays.
            /// </summary>
            public bool Install()
            {
                return false;
            }
        }
    }
}
