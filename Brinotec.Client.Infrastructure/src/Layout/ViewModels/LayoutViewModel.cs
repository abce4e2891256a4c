/*
 * Serves as the shell workspace's view model, which MEF exports as a single shared part. It routes
 * module and use-case navigation into "ApplicationUseCaseNavigationRegion" and keeps a list of
 * pending tasks, where a task is taken out while it runs and put back when its navigation does not
 * succeed. Division changes go through a confirmation once the first assignment has been made.
 * Initialize sorts the imported navigation items, applies the starting division and starts a
 * SignalR connection for every hub those items declare. OnNavigatedTo turns the user's lock and
 * logout times into idle timers, which callers push back through ResetLogoutTimer and
 * ResetLockTimer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel.Composition;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Linq;
using System.ServiceModel;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using NLog;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;

using Brinotec.Common;

using System.Windows.Browser;

using System.Windows.Input;
using Brinotec.Client.Infrastructure.ModuleSelector;
using Brinotec.Client.Infrastructure.LockScreen;
using Brinotec.Client.Infrastructure.Themes;
using Brinotec.Client.Infrastructure.UserSettings;
using Brinotec.Client.Infrastructure.About;
using FluentValidation.Internal;

namespace Brinotec.Client.Infrastructure.Layout.ViewModels
{
    /// <summary>
    /// With CreationPolicy.Shared, MEF creates one instance per container, and that same object
    /// satisfies imports of both LayoutViewModel and IWorkspaceService.
    /// </summary>
    [Export(typeof(LayoutViewModel))]
    [Export(typeof(IWorkspaceService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LayoutViewModel : NavigationAwareViewModel, IWorkspaceService
    {
        private readonly Logger log;

        public ICommand ClearLogCommand { get; set; }
        public ICommand ChangeFontCommand { get; set; }
        public ICommand ChangeThemeCommand { get; set; }
		public ICommand ShowAboutCommand { get; set; }
        public ICommand ShowReleaseNotesCommand { get; set; }
        public ICommand ModifyVerifyCodeCommand { get; set; }
        public ICommand UserSettingsCommand { get; set; }

        /// <summary>
        /// Registers application-wide Exit and UnhandledException handlers and wires every command
        /// to its handler. It also sets IsInitialized to false, so the first SelectedDivision
        /// assignment skips the confirmation.
        /// </summary>
        public LayoutViewModel()
        {
            log = LogManager.GetCurrentClassLogger();


            PendingTasks = new ObservableCollection<PendingTaskNavigationItem>();


            PendingTaskCommand = new DelegateCommand<PendingTaskNavigationItem>(ExecutePendingTaskCommand);
            LogoutCommand = new DelegateCommand(OnLogoutCommand);
            LockCommand = new DelegateCommand(OnLockCommand);
            ChangeFontCommand = new DelegateCommand<string>(OnChangeFontCommand);
            ChangeThemeCommand = new DelegateCommand<ColorPalette>(OnChangeTheme);
			ShowAboutCommand = new DelegateCommand(OnShowAboutCommand);
            ShowReleaseNotesCommand = new DelegateCommand(ExecuteShowReleaseNotesCommand);
            ModifyVerifyCodeCommand = new DelegateCommand(OnModifyVerifyCode);
            UserSettingsCommand = new DelegateCommand(ExecuteUserSettingsCommand);


            DivisionChangingConfirmation = new InteractionRequest<Confirmation>();
            ErrorNotificationRequest = new InteractionRequest<Confirmation>();
            LogoutMessageConfirmation = new InteractionRequest<Confirmation>();

            Application.Current.Exit += ApplicationExit;
            Application.Current.UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(ApplicationUnhandledException);
            if (Application.Current.IsRunningOutOfBrowser)
            {
                Application.Current.MainWindow.Closing += (s, e) => MainWindowClosing(s, new ClosingEventArgs(true));
            }

            IsInitialized = false;
            isLocked = false;

            IsSettingsOpen = false;

            // Starts as Connected and changes only through OnSignalConnectionStateChangedEvent.
            ConnectionState = SignalConnectionState.Connected;
        }


        private SignalConnectionState connectionState;
        public SignalConnectionState ConnectionState
        {
            get { return connectionState; }
            set
            {
                this.connectionState = value;
                this.RaisePropertyChanged(() => this.ConnectionState);
            }
        }


        private bool isSettingsOpen;
        public bool IsSettingsOpen 
        {
            get { return isSettingsOpen; }
            set
            {
                isSettingsOpen = value;
                base.RaisePropertyChanged(() => this.IsSettingsOpen);
            }
        }

        /// <summary>
        /// Each settings-menu action sets IsSettingsOpen to false after opening its popup, so the
        /// menu closes.
        /// </summary>
        private void OnModifyVerifyCode()
        {
            SecurityService.OpenModifyVerifyCode(AppContext.LoggedInFacility.Id);
            IsSettingsOpen = false;
        }

        private void ExecuteUserSettingsCommand()
        {
            PopupService.OpenChildUseCase<UserSettingsView>("UserSettingsView");
            IsSettingsOpen = false;
        }

		private void OnShowAboutCommand()
		{
            PopupService.OpenChildUseCase<AboutView>("AboutView");
			IsSettingsOpen = false;
		}

        /// <summary>
        /// Release notes open through HtmlPage in a new browser window, which needs the browser
        /// host, so out of browser a notification is shown instead.
        /// </summary>
        private void ExecuteShowReleaseNotesCommand()
        {
            if (Application.Current.IsRunningOutOfBrowser)
            {
                ErrorNotificationRequest.Raise(new Confirmation { Title = "Release Notes Unavailable", Content = "The release notes are unavailable when running the application out of browser." });
                return;
            }

            // The relative path is joined by plain string concatenation, so BaseUri has to end
            // with a slash.
            HtmlPage.Window.Navigate(new Uri(AppContext.BaseUri + "web/ReleaseNotes/Index/1"), "_blank");
        }

        /// <summary>
        /// Invoked by a System.Threading.Timer, so it runs on a thread-pool thread and not on the
        /// dispatcher.
        /// </summary>
        private void OnLogoutTimer(object state)
        {
            SecurityService.Logout();
        }

        public InteractionRequest<Confirmation> LogoutMessageConfirmation { get; set; }

        /// <summary>
        /// Opens LockView on the UI thread through the dispatcher and sets isLocked. While isLocked
        /// is true, ResetLogoutTimer leaves the stopped lock timer alone, and only ResetLockTimer
        /// starts it again. LockCommand reaches this with a null state.
        /// </summary>
        private void OnLockTimer(object state)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => PopupService.OpenChildUseCase<LockView>("LockView"));
            isLocked = true;
            //We need to kill this timer since you have to log back into the application before the timer kicks back in
            lockTimer.Change(-1, -1);
        }

        /// <summary>
        /// Clears isLocked and restarts the lock countdown, creating the shared timer on first use.
        /// For example, LockTime 300000 makes it fire after five idle minutes.
        /// </summary>
        public void ResetLockTimer()
        {
            isLocked = false;
            if (lockTimer != null)
            {
                lockTimer.Change(LockTime, LockTime);
            }
            else
            {
                lockTimer = new Timer(OnLockTimer, null, LockTime, LockTime);
            }
        }
        /// <summary>
        /// Activity hook that restarts the logout countdown, and the lock countdown unless the
        /// screen is locked. A timer that has not been created yet is left untouched.
        /// </summary>
        public void ResetLogoutTimer()
        {
            if (logoutTimer != null)
            {
                logoutTimer.Change(LogoutTime, LogoutTime);
            }
            if (lockTimer != null && isLocked == false)
            {
                lockTimer.Change(LockTime, LockTime);
            }
        }

        /// <summary>
        /// Both timers are static, so they are shared by every instance of this type and outlive
        /// any one of them. Each OnNavigatedTo disposes the old logout timer and creates a new one.
        /// </summary>
        static Timer logoutTimer;
        static Timer lockTimer;
        
        /// <summary>
        /// True from the moment the lock fires or is requested until ResetLockTimer runs.
        /// </summary>
        private bool isLocked;

        /// <summary>
        /// Milliseconds; both stay 0 until OnNavigatedTo multiplies the user's values by 1000.
        /// </summary>
        private long LockTime = 0;
        private long LogoutTime = 0;


        private void OnChangeFontCommand(string obj)
        {
        }

        private void OnChangeTheme(ColorPalette palette)
        {

            ThemeService.Apply(palette);
        }

        static void MainWindowClosing(object sender, ClosingEventArgs e)
        {
        
        }

        static void ApplicationExit(object sender, EventArgs e)
        {

        }

        // Code to execute when an unhandled exception is thrown by an application.
        private void ApplicationUnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Logs the exception both as formatted text and as the exception object.
            log.FatalException(string.Format("Unhandled exception -- {0}", e.ExceptionObject), e.ExceptionObject);

            // When a debugger is attached, Handled stays false, so the runtime's default handling
            // still runs.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                e.Handled = true;
            }
        }

        [Import]
        public IThemeService ThemeService { get; set; }

        [Import]
        public ISignalService SignalService { get; set; }

        private bool logOffVisible;
        public bool LogOffVisible
        {
            get
            {
                return logOffVisible;
            }
            set
            {
                logOffVisible = value;
                base.RaisePropertyChanged(() => LogOffVisible);
            }
        }

        private bool IsInitialized;


        /// <summary>
        /// List.Sort reorders in place and does not notify, hence the explicit
        /// RaisePropertyChanged. Sort is unstable, so items with equal SortOrder have no fixed
        /// order. LogOffVisible is true only in the browser.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            NavigationItems.Sort((x, y) => x.SortOrder.CompareTo(y.SortOrder));

            // On the first call IsInitialized is false, so this assignment applies the division
            // without a prompt, publishes DivisionChangedEvent and sets IsInitialized to true.
            // SetAccessibleDivisions must follow because it excludes the selected division.
            SelectedDivision = AppContext.CurrentDivision;
            SetAccessibleDivisions();

            RaisePropertyChanged(() => NavigationItems);

            ConfigureSignalR();

            this.LogOffVisible = Application.Current.IsRunningOutOfBrowser ? false : true;

            EventAggregator.Subscribe<SignalConnectionStateChangedEvent>(OnSignalConnectionStateChangedEvent);
        }

        /// <summary>
        /// Assigns only when the state actually differs, which avoids redundant change
        /// notifications.
        /// </summary>
        public void OnSignalConnectionStateChangedEvent(SignalConnectionStateChangedEvent args)
        {
            if (ConnectionState != args.Current)
            {
                ConnectionState = args.Current;
            }
        }

        /// <summary>
        /// Concatenates the hub names of every item with non-null SignalRHubs, in list order,
        /// keeping duplicates. Items with ["a","b"] and ["b"] give ["a","b","b"]. The start call is
        /// not awaited.
        /// </summary>
        private void ConfigureSignalR()
        {
            IEnumerable<IModuleNavigationItem> signalRHubs = NavigationItems.Where(x => x.SignalRHubs != null);

            List<string> hubs = new List<string>();

            signalRHubs.ForEach(x =>
            {
                hubs.AddRange(x.SignalRHubs);
            });

            SignalService.StartConnectionAsync(hubs);
        }

        private void ReConfigureSignalR()
        {
            IEnumerable<IModuleNavigationItem> signalRHubs = NavigationItems.Where(x => x.SignalRHubs != null);

            List<string> hubs = new List<string>();

            signalRHubs.ForEach(x =>
            {
                hubs.AddRange(x.SignalRHubs);
            });

            // StartNew wraps the returned task, so the outer task completes once the restart call
            // returns its task, not when the restart finishes.
            Task.Factory.StartNew(() =>
           {
               return SignalService.ReStartConnectionAsync(hubs);
           });
        }


        /// <summary>
        /// Divisions the user can switch to: the current one is excluded, duplicates are removed by
        /// Equals and the rest are sorted by Name. The list is rebuilt after each confirmed change.
        /// </summary>
        private void SetAccessibleDivisions()
        {
            AccessibleDivisions = AppContext.CurrentUser.AccessibleDivisions
                .Where(x => x != SelectedDivision)
                .Distinct()
                .OrderBy(x => x.Name)
                .ToList();
        }

        #region view model data

        /// <summary>
        /// With AllowRecomposition, MEF can assign a new list when exports change. Only Initialize
        /// sorts it.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public List<IModuleNavigationItem> NavigationItems { get; set; }

        [Import]
        public ISecurityService SecurityService { get; set; }

        #endregion

        #region Selected Module
        /// <summary>
        /// The selected Module
        /// </summary>
        private IModuleNavigationItem selectedModule;

        /// <summary>
        /// Reads the backing field, which a navigating set updates only after the navigation
        /// succeeds.
        /// </summary>
        public IModuleNavigationItem SelectedModule
        {
            get
            {
                return selectedModule;
            }
            set
            {
                // Hit this method manually when executing an application use case which should automatically select the current module tile.
                SetSelectedModule(value, true);
            }
        }


        /// <summary>
        /// The query's string form is appended directly to the use-case URI, and a null callback
        /// becomes a no-op.
        /// </summary>
        public void OpenApplicationUseCase(string usecaseUri, UriQuery query = null, Action<NavigationResult> navigationCallback = null)
        {
            if (query == null)
                query = new UriQuery(); 
            
            if (navigationCallback == null)
                navigationCallback = r =>
                {
                    // do nothing. We want the navigation to be async. Nothing needs to be checked or executed after navigation. 
                    // Call the overload with a callback delegate to perform additional actions.
                };


            RegionManager.RequestNavigate("ApplicationUseCaseNavigationRegion", new Uri(usecaseUri + query.ToString(), UriKind.Relative), navigationCallback, true);

            // Runs right after the request, not in the callback, so the module tile is deselected
            // even if the navigation is later cancelled.
            ClearModuleSelection();
        }

        /// <summary>
        /// Writes the field directly so that no navigation is triggered.
        /// </summary>
        private void ClearModuleSelection()
        {
            selectedModule = null;
            RaisePropertyChanged(() => SelectedModule);
        }


        /// <summary>
        /// With loadView, the field changes only when the navigation result is true.
        /// PropertyChanged is raised in every outcome, so a bound selector returns to the previous
        /// module when navigation is cancelled. Without loadView, the selection applies at once.
        /// Either way, IsPatientInContext becomes true only for a case-sensitive Name of
        /// "Patients".
        /// </summary>
        private void SetSelectedModule(IModuleNavigationItem navigationItem, bool loadView)
        {
            // We only need to do anything here if we are transitioning to a different selected module
            if (selectedModule != navigationItem)
            {
                if (loadView)
                {
                    RegionManager.RequestNavigate("ApplicationUseCaseNavigationRegion", new Uri(navigationItem.NavigationView, UriKind.Relative),
                        // After navigation has completed, set the SelectedModule if successful. This prevents the menu from opening after a 'cancel' interaction.
                        (result) =>
                        {
                            // Result is a bool?, so a null result counts as failure.
                            if (result.Result == true)
                            {
                                selectedModule = navigationItem;
                                if (selectedModule.Name == "Patients")
                                {
                                    this.AppContext.IsPatientInContext = true;
                                }
                                else
                                {
                                    this.AppContext.IsPatientInContext = false;
                                }
                            }

                            // Raise PropertyChanged to force the view to update its binding with SelectedItem.
                            RaisePropertyChanged(() => SelectedModule);
                        }
                        , true
                        );
                }
                else
                {
                    selectedModule = navigationItem;
                    if (selectedModule.Name == "Patients")
                    {
                        this.AppContext.IsPatientInContext = true;
                    }
                    else
                    {
                        this.AppContext.IsPatientInContext = false;
                    }

                    RaisePropertyChanged(() => SelectedModule);
                }
            }
        }
        #endregion

        #region Layout Event Handlers

        /// <summary>
        /// The user's values are treated as seconds: for example, LogoutTime 900 becomes 900000 ms,
        /// firing every fifteen minutes unless reset. The previous logout timer is disposed before
        /// a new one is made, and ResetLockTimer also clears any lock state.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            EventAggregator.Publish(new WorkspaceLoadingEvent());

            LogoutTime = AppContext.CurrentUser.LogoutTime * 1000;
            LockTime = AppContext.CurrentUser.LockTime * 1000;

            if (logoutTimer != null)
                logoutTimer.Dispose();
            logoutTimer = new Timer(this.OnLogoutTimer, null, LogoutTime, LogoutTime);

            ResetLockTimer();
        }
        #endregion



        /// <summary>
        /// Matches Name exactly and case-sensitively, and unknown names are ignored. With the
        /// default false, the tile is marked without navigating.
        /// </summary>
        public void SelectNavigationItem(string navigationItem, bool loadPrimaryUseCase = false)
        {
            IModuleNavigationItem SelectedNavItem = NavigationItems.FirstOrDefault(x => x.Name.Equals(navigationItem));

            if (SelectedNavItem != null)
                SetSelectedModule(SelectedNavItem, loadPrimaryUseCase);

        }
        #region Pending Tasks
        public ObservableCollection<PendingTaskNavigationItem> PendingTasks { get; set; }

        /// <summary>
        /// Duplicates are detected with Equals. A task that is re-added after a failed run goes to
        /// the end of the list.
        /// </summary>
        public void AddPendingTask(PendingTaskNavigationItem item)
        {
            // Add pending task if it doesnt exist.

            var task = PendingTasks.FirstOrDefault(pt => pt.Equals(item));

            if (task == null)
                PendingTasks.Add(item);
        }

        private void ClearPendingTasks()
        {
            if (PendingTasks != null && PendingTasks.Count > 0)
                PendingTasks.Clear();
        }

        /// <summary>
        /// Raised through the dispatcher so it can be called from any thread; Logout runs only when
        /// the user confirms.
        /// </summary>
        public void OnLogoutCommand()
        {

            Deployment.Current.Dispatcher.BeginInvoke(() =>
                LogoutMessageConfirmation.Raise(
                    new Confirmation { Title = "Log Out Warning", Content = "Are you sure you want to log out?" }, conf =>
                    {
                        if(conf.Confirmed)
                            SecurityService.Logout();
                    }));
        }

        /// <summary>
        /// Manual locking reuses the timer path, which also stops the lock timer.
        /// </summary>
        private void OnLockCommand()
        {
            OnLockTimer(null);
        }

        private bool isPendingTasksOpen;
        public bool IsPendingTasksOpen
        {
            get
            {
                return isPendingTasksOpen;
            }
            set
            {
                isPendingTasksOpen = value;
                RaisePropertyChanged(() => IsPendingTasksOpen);
            }
        }


        /// <summary>
        /// Computed on every read and never announced through PropertyChanged.
        /// </summary>
        public string WelcomeText { get { return "Welcome " + AppContext.CurrentUser.Name; } }

        /// <summary>
        /// A null item is ignored. Otherwise the pending-task popup closes and the task runs with a
        /// no-op callback.
        /// </summary>
        public void ExecutePendingTaskCommand(PendingTaskNavigationItem item)
        {
            if (item != null)
            {
                IsPendingTasksOpen = false;

                ExecutePendingTaskCommandInternal(item, result =>
                {
                });
            }
        }

        /// <summary>
        /// The task is removed first, so it is not listed while it runs. It uses the item's Execute
        /// delegate when there is one, otherwise it navigates to NavigationView with its Query. A
        /// result other than true puts the task back, and navigationCallback, which must not be
        /// null, is always invoked afterwards.
        /// </summary>
        private void ExecutePendingTaskCommandInternal(PendingTaskNavigationItem item, Action<NavigationResult> navigationCallback)
        {
            if (PendingTasks.Contains(item))
                PendingTasks.Remove(item);

            if (item.Execute != null)
            {
                item.Execute(item, result =>
                {
                    if (result.Result != true)
                        AddPendingTask(item);

                    // Allow caller to perform additional work after its execution delegate has completed.
                    navigationCallback(result);
                });
            }
            else
            {
                OpenApplicationUseCase(item.NavigationView, item.Query, result =>
                {
                    // Add pending task back if it was not successful (user cancelled out of dialog)
                    if (result.Result != true)
                        AddPendingTask(item);

                    navigationCallback(result);
                });
            }
        }

        /// <summary>
        /// Uses object ==, which compares references, so equal strings or boxed values in different
        /// instances do not match. The Where is deferred and reads PendingTasks when enumerated.
        /// </summary>
        public IEnumerable<PendingTaskNavigationItem> GetPendingTask(object context, object subject)
        {
            return PendingTasks.Where(x => context == x.Context && subject == x.Subject);
        }
        
        public void OpenPendingTask(object context, object subject, Action<NavigationResult> navigationCallback)
        {
            // Unlike GetPendingTask, this compares the ToString forms of Subject and Context,
            // takes the first match, and matches nothing when context or subject is null.
            var pendingTask = PendingTasks.FirstOrDefault(task => task != null && subject != null && context != null && (task.Subject != null && (task.Subject.ToString() == subject.ToString()) && (task.Context.ToString() == context.ToString())));

            if (pendingTask != null)
            {
                ExecutePendingTaskCommandInternal(pendingTask, navigationCallback);
            }
            else
            {
                // When nothing matches, the callback still fires with a false result, so callers
                // always get an answer.
                navigationCallback(new NavigationResult(null, false));
            }
        }

        public ICommand PendingTaskCommand { get; set; }

        #endregion

        public ICommand LogoutCommand { get; set; }

        public ICommand LockCommand { get; set; }



        #region Division

        public InteractionRequest<Confirmation> DivisionChangingConfirmation { get; set; }

        /// <summary>
        /// Reads and writes AppContext.CurrentDivision directly. After the first assignment, every
        /// set prompts for confirmation, even if the division is unchanged. On confirmation the
        /// division is applied, pending tasks are cleared, DivisionChangedEvent is published and
        /// the list is rebuilt, in that order. PropertyChanged is raised even when the user
        /// declines, so a bound selector returns to the current division.
        /// </summary>
        public Institution SelectedDivision
        {
            get
            {
                return AppContext.CurrentDivision;
            }
            set
            {
                // Prevent execution when bootstrapping the workspace.
                if (IsInitialized == true)
                {
                    DivisionChangingConfirmation.Raise(new Confirmation { Title = "Change Division", Content = "Are you sure you would like to change divisions? All unsaved information will be lost, including any pending tasks." }, conf =>
                    {
                        if (conf.Confirmed)
                        {
                            AppContext.CurrentDivision = value;

                            // Clear all pending tasks since we are changing divisions.
                            ClearPendingTasks();

                            EventAggregator.Publish(new DivisionChangedEvent());

                            SetAccessibleDivisions();
                        }

                        RaisePropertyChanged(() => SelectedDivision);
                    }
                    );
                }
                else
                {
                    AppContext.CurrentDivision = value;
                    IsInitialized = true;
                    RaisePropertyChanged(() => SelectedDivision);

                    EventAggregator.Publish(new DivisionChangedEvent());

                }
            }
        }

        private List<Common.Institution> accessibleDivisions;
        public List<Common.Institution> AccessibleDivisions
        {
            get
            {
                return accessibleDivisions;
            }
            set
            {
                accessibleDivisions = value;
                RaisePropertyChanged(() => AccessibleDivisions);
            }
        }

        #endregion



        #region Error Notifications

        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        /// <summary>
        /// Null or empty content is replaced with "ERROR!".
        /// </summary>
        protected void RaiseErrorNotification(string title, string content)
        {
            ErrorNotificationRequest.Raise(
                    new Confirmation { Title = title, Content = string.IsNullOrEmpty(content) ? "ERROR!" : content });
        }

        public void ShowError(string title, string content)
        {
            RaiseErrorNotification(title, content);
        }



        #endregion

        #region Popup Service

        [Import]
        public PopupUseCaseService PopupService { get; set; }

        #endregion

        /// <summary>
        /// Keys are compared without checking modifiers. M opens the module selector when any
        /// navigation items exist. Neither M nor T is ever forwarded to the selected module. Every
        /// other key goes to SelectedModule when one is set.
        /// </summary>
        public void HandleShortcutKeys(KeyEventArgs args)
        {
            if (args.Key == Key.M)
            {
                if (NavigationItems.Count > 0)
                {
                    PopupService.OpenChildUseCase<ModuleSelectorView>("ModuleSelectorView", NavigationItems);
                    return;
                }
            }
            else if (args.Key == Key.T)
            {
                if (this.PendingTasks.Count > 0)
                {
                    return;
                }
            }
            else
            {
                if (SelectedModule != null)
                {
                    // Pass the keystrokes to the module navigation items for secondary use cases and actions
                    SelectedModule.HandleShortcutKeys(args);
                }
            }
        }
    }

}
