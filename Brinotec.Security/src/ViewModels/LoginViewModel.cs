/*
 * Drives the login screen. It loads the configured databases, checks for an application update or
 * offers an install, and reads the access and verify codes straight from their password boxes on
 * each key release. A login, started by Enter or the default command, calls the security service.
 * On success it fills the app context, saves the chosen database as preferred, fetches a module
 * catalog, registers and loads its modules with one progress bar each, and goes to the layout view
 * once every counted module reports loaded. On failure it picks a message from the returned code
 * and enables login again.
 */
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.Util;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using NLog;
using AnalyticsTracker = Brinotec.Client.Analytics.AnalyticsTracker;
using Brinotec.Common;
using System;
using System.IO;
using System.Xml;
using FluentValidation;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Infrastructure.Constants;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism;

namespace Brinotec.Security.ViewModels
{
    /// <summary>
    /// Shared creation gives one instance per container, so progress bars, facilities and counters
    /// live on across visits to the login view.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class LoginViewModel : EditViewModel
    {
        private readonly Logger logger;
        /// <summary>
        /// Texts for LoginMessage: the first covers missing input, blank ids and unknown return
        /// codes, and the third covers return code -2.
        /// </summary>
        const string InvalidCredentials = "Invalid Access Code or Verify Code";
        const string CredentialsExpired = "Verify Code Expired";
        const string DivisionNotAssigned = "Location/Division not Assigned";

        private bool loginEnabled;
        private bool authenticationFailed;
        private string loginMessage;
        private List<ConfiguredFacility> facilities;
        private ConfiguredFacility selectedFacility;
        private string accessCode;
        private string verifyCode;
        /// <summary>
        /// Number of modules added from the fetched catalog in this attempt;
        /// ModuleManagerLoadModuleCompleted compares its own counter with it to decide when to
        /// leave the login screen.
        /// </summary>
        private int modulesToLoad;
        private int loadedModuleCount;
        private bool isLoginCommandExecuted;
        /// <summary>
        /// Read directly by OnGridKeyReleased, so a value still queued on the dispatcher is not
        /// seen there.
        /// </summary>
        private bool authenticating;

        /// <summary>
        /// AllowDefault lets composition succeed with no module manager exported, leaving this
        /// property null.
        /// </summary>
        [Import(AllowRecomposition = true, AllowDefault = true)]
        public IModuleManager ModuleManager { private get; set; }

        /// <summary>
        /// Receives the modules from the downloaded catalog; after download it is scanned for
        /// modules not yet initialized, which are then loaded.
        /// </summary>
        [Import(AllowRecomposition = true)]
        public IModuleCatalog Catalog { get; set; }

        [Import]
        public IThemeService ThemeService { get; set; }

        [Import]
        public ISecurityService SecurityService { get; set; }

        [Import]
        public IUserSettingsService UserSettingsService { get; set; }

        public bool LoginEnabled
        {
            get
            {
                return loginEnabled;
            }
            // The write is queued on the UI dispatcher, so the getter returns the old value until
            // the queued action runs. The value is also copied into
            // DefaultCommandCanExecuteInitialValue, so the default command follows this flag.
            set
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    DefaultCommandCanExecuteInitialValue = loginEnabled = value;
                    RaisePropertyChanged(() => LoginEnabled);
                });
            }
        }

        public bool AuthenticationFailed
        {
            get
            {
                return authenticationFailed;
            }
            set
            {
                // Queued in the same way as LoginEnabled; readers such as OnGridKeyReleased see
                // the new value only after the dispatcher has run it.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    authenticationFailed = value;
                    RaisePropertyChanged(() => AuthenticationFailed);
                });
            }
        }

        public string LoginMessage
        {
            get
            {
                return loginMessage;
            }
            set
            {
                loginMessage = value;
                RaisePropertyChanged(() => LoginMessage);
            }
        }

        public string AuthenticatingMessage
        {
            get
            {
                return "Verifying credentials ...";
            }
        }

        /// <summary>
        /// Banner state for the install and update area; it stays empty and hidden until
        /// InitializeInstallExperience sets it.
        /// </summary>
        private string installUpdateMessageText = string.Empty;
        private string installUpdateActionText = string.Empty;
        private Visibility installUpdateActionVisibility = Visibility.Collapsed;

        public LoginViewModel()
        {
            logger = LogManager.GetCurrentClassLogger();
            Facilities = new List<ConfiguredFacility>();
            authenticating = false;
            Validator = new LoginViewModelValidator();
            KeepAlive = false;
            ProgressBars = new ObservableCollection<ModuleDownloadProgress>();
            GridKeyReleasedCommand = new DelegateCommand<KeyEventArgs>(OnGridKeyReleased);
            VerifyCodeBoxKeyReleasedCommand = new DelegateCommand<KeyEventArgs>(OnVerifyCodeBoxKeyReleased);
            AccessCodeBoxKeyReleasedCommand = new DelegateCommand<KeyEventArgs>(OnAccessCodeBoxKeyReleased);

            // Only the parameters "Close" and "Install" act, and these are the only non-empty
            // texts InstallUpdateActionText is ever given; any other value, null included, matches
            // no case and does nothing.
            InstallActionCommand = new DelegateCommand<string>((action) =>
            {
                switch (action)
                {
                    case "Close":
                        ExecuteCloseCommand();
                        break;
                    case "Install":
                        ExecuteInstallCommand();
                        break;
                }
            });
        }

        public List<ConfiguredFacility> Facilities
        {
            get
            {
                return facilities;
            }
            set
            {
                facilities = value;
                RaisePropertyChanged(() => Facilities);
            }
        }

        public ConfiguredFacility SelectedFacility
        {
            get
            {
                return selectedFacility;
            }
            // The "Select a Database" placeholder has no Id, so choosing it disables login; null
            // or any entry with an Id enables it. Example: selecting index 0 after Initialize
            // disables login, and selecting a facility with Id "7" enables it.
            set
            {
                selectedFacility = value;
                if (value != null && value.Id == null)
                {
                    LoginEnabled = false;
                }
                else
                {
                    LoginEnabled = true;
                }
                RaisePropertyChanged(() => SelectedFacility);
            }
        }

        public string AccessCode
        {
            get
            {
                return accessCode;
            }
            set
            {
                accessCode = value;
                RaisePropertyChanged(() => AccessCode);
            }
        }

        public string VerifyCode
        {
            get
            {
                return verifyCode;
            }
            set
            {
                verifyCode = value;
                RaisePropertyChanged(() => VerifyCode);
            }
        }

        public string InstallUpdateMessageText
        {
            get
            {
                return installUpdateMessageText;
            }
            set
            {
                installUpdateMessageText = value;
                RaisePropertyChanged(() => InstallUpdateMessageText);
            }
        }

        public string InstallUpdateActionText
        {
            get
            {
                return installUpdateActionText;
            }
            set
            {
                installUpdateActionText = value;
                RaisePropertyChanged(() => InstallUpdateActionText);
            }
        }

        public Visibility InstallUpdateActionVisibility
        {
            get
            {
                return installUpdateActionVisibility;
            }
            set
            {
                installUpdateActionVisibility = value;
                RaisePropertyChanged(() => InstallUpdateActionVisibility);
            }
        }

        private void CurrentCheckAndDownloadUpdateCompleted(object sender, CheckAndDownloadUpdateCompletedEventArgs e)
        {
            // The handler removes itself first, so a later check started by
            // InitializeInstallExperience does not run it twice.
            Application.Current.CheckAndDownloadUpdateCompleted -= CurrentCheckAndDownloadUpdateCompleted;

            // On error the message stays as it was before the check, and only a Close action is
            // shown.
            if (e.Error != null)
            {
                SetDefaultFocus = true;
                InstallUpdateActionText = "Close";
                InstallUpdateActionVisibility = Visibility.Visible;
            }
            else if (e.UpdateAvailable)
            {
                InstallUpdateActionText = "Close";
                InstallUpdateMessageText = "Application updates have been downloaded, please close and restart the application";
                InstallUpdateActionVisibility = Visibility.Visible;
            }
            else
            {
                InstallUpdateActionText = "";
                InstallUpdateMessageText = "Application is up to date, please continue";
                InstallUpdateActionVisibility = Visibility.Collapsed;
            }
        }

        public ICommand InstallActionCommand { get; set; }

        /// <summary>
        /// There are three cases. Out of the browser, an update check starts and its outcome is
        /// handled by CurrentCheckAndDownloadUpdateCompleted. In a browser with the app installed,
        /// the user is told to close it. In a browser with the app not installed, an install is
        /// offered. Other install states leave the banner unchanged.
        /// </summary>
        public void InitializeInstallExperience()
        {
            if (Application.Current.IsRunningOutOfBrowser)
            {
                InstallUpdateActionText = "";
                InstallUpdateMessageText = "Checking for application updates, please wait... ";
                InstallUpdateActionVisibility = Visibility.Collapsed;
                Application.Current.CheckAndDownloadUpdateCompleted += new CheckAndDownloadUpdateCompletedEventHandler(CurrentCheckAndDownloadUpdateCompleted);
                Application.Current.CheckAndDownloadUpdateAsync();
            }
            else if (Application.Current.InstallState == InstallState.Installed)
            {
                InstallUpdateActionText = "Close";
                InstallUpdateMessageText = "For better user experience, please close the browser and run the application from the installed programs. ";
                InstallUpdateActionVisibility = Visibility.Visible;
            }
            else if (Application.Current.InstallState == InstallState.NotInstalled)
            {
                InstallUpdateActionText = "Install";
                InstallUpdateMessageText = "For better user experience, please install the application and run it from the installed programs. ";
                InstallUpdateActionVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Installing is attempted only from NotInstalled or InstallFailed. The state-change
        /// handler closes this instance once the state reaches Installed.
        /// </summary>
        private static void ExecuteInstallCommand()
        {
            InstallState state = Application.Current.InstallState;
            if (state == InstallState.NotInstalled || state == InstallState.InstallFailed)
            {
                Application.Current.InstallStateChanged += new System.EventHandler(CurrentInstallStateChanged);
                Application.Current.Install();
            }
        }

        /// <summary>
        /// Out of the browser the main window is closed; in a browser, window.close() is run in the
        /// host page.
        /// </summary>
        private static void ExecuteCloseCommand()
        {
            if (Application.Current.IsRunningOutOfBrowser)
            {
                Application.Current.MainWindow.Close();
            }
            else
            {
                System.Windows.Browser.HtmlPage.Window.Eval("window.close()");
            }
        }

        private static void CurrentInstallStateChanged(object sender, System.EventArgs e)
        {
            InstallState state = Application.Current.InstallState;
            if (state == InstallState.Installed)
            {
                ExecuteCloseCommand();
            }
        }

        public bool IsLoginCommandExecuted
        {
            get { return isLoginCommandExecuted; }
            set
            {
                // Returns early when the value is unchanged, so bindings get no duplicate
                // notifications.
                if (isLoginCommandExecuted == value)
                    return;

                isLoginCommandExecuted = value;
                RaisePropertyChanged(() => IsLoginCommandExecuted);
            }
        }
        public bool Authenticating
        {
            get { return authenticating; }
            set
            {
                // The check compares the field, which an earlier queued write may not have updated
                // yet, so two quick writes can both be queued and the last one to run wins.
                if (authenticating == value)
                    return;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    authenticating = value;
                    RaisePropertyChanged(() => Authenticating);
                });
            }
        }

        public ObservableCollection<ModuleDownloadProgress> ProgressBars { get; set; }

        /// <summary>
        /// Copies the expected total and the bytes received so far into each progress bar whose
        /// Name equals the module name; events for modules with no bar change nothing.
        /// </summary>
        private void ModuleManagerModuleDownloadProgressChanged(object sender, ModuleDownloadProgressChangedEventArgs e)
        {
            foreach (var p in ProgressBars)
            {
                if (e.ModuleInfo.ModuleName != p.Name) continue;
                p.TotalBytesReceived = e.TotalBytesToReceive;
                p.BytesReceived = e.BytesReceived;
            }
        }

        /// <summary>
        /// Each completion event counts, and its result is not inspected. Navigation happens when
        /// the count reaches modulesToLoad. Example: with 3 modules added, the third completion
        /// navigates to "LayoutView".
        /// </summary>
        private void ModuleManagerLoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
        {
            loadedModuleCount++;
            if (modulesToLoad != loadedModuleCount)
                return;
            RegionManager.RequestNavigate("ShellLayoutRegion", new System.Uri("LayoutView", System.UriKind.Relative));
        }

        public ICommand GridKeyReleasedCommand { get; set; }

        public ICommand AccessCodeBoxKeyReleasedCommand { get; set; }

        public ICommand VerifyCodeBoxKeyReleasedCommand { get; set; }

        /// <summary>
        /// Enter is ignored while authenticating or after a failure. After a failed login,
        /// AuthenticationFailed stays true until a key release in a code box finds all three inputs
        /// filled. Marking the event handled stops Enter from reaching other handlers.
        /// </summary>
        private void OnGridKeyReleased(KeyEventArgs e)
        {
            if (authenticating || AuthenticationFailed)
                return;

            if (e.Key == Key.Enter)
            {
                // These are set before the command runs, so a second Enter soon after is blocked
                // by the authenticating flag once the dispatcher has applied it.
                Authenticating = true;
                LoginEnabled = false;
                if (DefaultValidatingCommand.CanExecute(null))
                    DefaultValidatingCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void OnAccessCodeBoxKeyReleased(KeyEventArgs e)
        {
            // OriginalSource is cast to PasswordBox because the codes are not bound; the text is
            // read from the box on every key release.
            AccessCode = ((PasswordBox)e.OriginalSource).Password;

            // Missing input counts as a failure, and complete input clears an earlier failure.
            // Example: access code "a" with a blank verify code sets AuthenticationFailed to true
            // and disables login.
            var incomplete = (string.IsNullOrWhiteSpace(AccessCode)
                || string.IsNullOrWhiteSpace(VerifyCode)
                || SelectedFacility == null);
            AuthenticationFailed = incomplete;

            // Login also needs a facility with an Id, so complete codes with the placeholder still
            // selected leave login disabled.
            LoginEnabled = (!incomplete)
                && SelectedFacility != null && SelectedFacility.Id != null;
        }

        private void OnVerifyCodeBoxKeyReleased(KeyEventArgs e)
        {
            // Mirrors OnAccessCodeBoxKeyReleased for the verify code box, with the same
            // completeness rule and the same facility rule.
            VerifyCode =  ((PasswordBox)e.OriginalSource).Password;

            var incomplete = (string.IsNullOrWhiteSpace(VerifyCode)
                || string.IsNullOrWhiteSpace(AccessCode)
                || SelectedFacility == null);
            AuthenticationFailed = incomplete;

            LoginEnabled = !incomplete
                && SelectedFacility != null && SelectedFacility.Id != null;
        }

        public override bool TrackPageView()
        {
            return false;
        }

        /// <summary>
        /// Runs the install check, then loads the cached configured-facility list and the theme
        /// data. The facility query is asynchronous, so ThemeService.Load starts before the
        /// facilities arrive.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            InitializeInstallExperience();

            //Load the Facilities
            var facilitiesQuery = DataQueryService.GetCachedDataItems<ConfiguredFacility>("ConfiguredFacility", null, false, 1440).Take(500);
            SetDefaultFocus = true;
            // Each result the query delivers adds a "Select a Database" placeholder in front of
            // its facilities; Take(500) limits how many results are delivered.
            facilitiesQuery.Subscribe(p =>
            {
                Facilities.Add(new ConfiguredFacility { Name = "Select a Database" });
                Facilities.AddRange(p as List<ConfiguredFacility>);

                // The preferred database is the one saved by UserSettingsService.Add after the
                // last successful login. Example: saved "12" with a facility of Id "12" in the
                // list selects it; otherwise index 0, the placeholder, is selected and login stays
                // disabled.
                var databaseId = UserSettingsService.Get<string>("PreferredDatabase");
                if (Facilities.FirstOrDefault(x => x.Id == databaseId) != null)
                {
                    SelectedFacility = Facilities.FirstOrDefault(x => x.Id == databaseId);
                }
                else if (Facilities != null && Facilities.Count > 0)
                {
                    SelectedFacility = Facilities[0];
                }
                
                // Dirty tracking starts only after the initial selection, so the automatic
                // selection is not counted as an edit.
                BeginDirtyTracking();
            });

            //Load the Theme Service Data
            ThemeService.Load();
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation to the login
            // view.
            return true;
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            IsBusy = true;
            Authenticating = true;
            AuthenticationFailed = false;
            LoginEnabled = false;

            // Counters are reset per attempt, so the navigation check in
            // ModuleManagerLoadModuleCompleted counts only modules from this login.
            modulesToLoad = 0;
            loadedModuleCount = 0;
            // Handlers are detached and then added before the attempt, so handlers left from an
            // earlier attempt are not attached twice.
            ModuleManager.LoadModuleCompleted -= ModuleManagerLoadModuleCompleted;
            ModuleManager.ModuleDownloadProgressChanged -= ModuleManagerModuleDownloadProgressChanged;
            ModuleManager.LoadModuleCompleted += ModuleManagerLoadModuleCompleted;
            ModuleManager.ModuleDownloadProgressChanged += ModuleManagerModuleDownloadProgressChanged;
            var validByModel = Validate();

            // The attempt proceeds when both codes are non-blank, or when Authenticating is true
            // with a facility selected and validation passed. Authenticating was only queued
            // above, so its getter may still show the earlier value.
            if ((!string.IsNullOrWhiteSpace(AccessCode)
                && !string.IsNullOrWhiteSpace(VerifyCode))
                || ((Authenticating && SelectedFacility != null)
                & validByModel))
            {
                {
                    // Times the login call from this point until the service completes; module
                    // loading is not included.
                    var stopwatch = Stopwatch.StartNew();

                    User returnedUser = null;
                    // Only the last user the service emits is kept, and the decision is made in
                    // the completion callback.
                    SecurityService.Login(AccessCode, VerifyCode, SelectedFacility.Id)
                        .Subscribe(p =>
                        {
                            returnedUser = p;
                        },
                        error =>
                        {
                            // On a service error the error message is shown and login is enabled
                            // again.
                            IsBusy = false;
                            this.Authenticating = false;
                            AuthenticationFailed = true;
                            LoginMessage = error.Message;
                            LoginEnabled = true;
                            DefaultCommandCompletedObserver.OnCompleted();
                        },
                        () =>
                        {
                            this.Authenticating = false;

                            // A positive numeric Id means success, while zero and negative Ids are
                            // return codes. Example: "42" logs in, and "-1" takes the failure path
                            // and opens the verify code change.
                            if (returnedUser != null && !string.IsNullOrEmpty(returnedUser.Id) && long.Parse(returnedUser.Id) > 0)
                            {
                                AppContext.CurrentUser = returnedUser;
                                AppContext.LoggedInFacility = SelectedFacility;
                                AppContext.CurrentDivision = AppContext.CurrentUser.DefaultDivision;
                                // A new session GUID is made for each successful login and written
                                // to the session log line below.
                                AppContext.SessionContext = Guid.NewGuid();

                                // Saved so the next Initialize preselects this database.
                                UserSettingsService.Add<string>("PreferredDatabase", SelectedFacility.Id);

                                logger.Log(LogLevel.Info, "SESSION: {0} | IEN: {1} | DIVISION: {2} | FACILITY: {3}",
                                    AppContext.SessionContext, AppContext.CurrentUser.Id, AppContext.CurrentDivision.ID, AppContext.LoggedInFacility.Id);

                                // The returned catalog element is written as XML into memory and
                                // parsed back as a Prism module catalog. The XmlWriter is disposed
                                // first so its output is flushed to the stream.
                                DataQueryService.GetModuleCatalog().Subscribe(q =>
                                {
                                    using (var stream = new MemoryStream())
                                    {
                                        using (var writer = XmlWriter.Create(stream))
                                        {
                                            q.WriteTo(writer);
                                        }
                                        // The writer leaves the stream at its end; without
                                        // rewinding, CreateFromXaml would start reading at the end
                                        // of the stream.
                                        stream.Seek(0, SeekOrigin.Begin);
                                        var newCatalog = ModuleCatalog.CreateFromXaml(stream);
                                        foreach (var module in newCatalog.Modules)
                                        {
                                            var moduleProgressBar = new ModuleDownloadProgress(module);
                                            ProgressBars.Add(moduleProgressBar);
                                            // These are set for each module, so busy clears and
                                            // the login-executed flag is set as soon as the first
                                            // module is registered.
                                            IsBusy = false;
                                            IsLoginCommandExecuted = true;
                                            modulesToLoad++;
                                            Catalog.AddModule(module);
                                        }
                                    }
                                }, () =>
                                {
                                    // Runs once the catalog stream completes. Every module not yet
                                    // Initialized is requested, including ones already in Catalog
                                    // before this login.
                                    foreach (var moduleInfo in Catalog.Modules.Where(moduleInfo => moduleInfo.State != ModuleState.Initialized))
                                    {
                                        ModuleManager.LoadModule(moduleInfo.ModuleName);
                                    }
                                });
                            }
                            else
                            {
                                AuthenticationFailed = true;

                                if (returnedUser != null && !string.IsNullOrEmpty(returnedUser.Id))
                                {
                                    long returnCode = long.Parse(returnedUser.Id);
                                    // -1 opens the verify code change dialog for the chosen
                                    // facility and leaves LoginMessage unchanged; -2 shows the
                                    // division message; any other code shows the
                                    // invalid-credentials message.
                                    switch(returnCode)
                                    {
                                        case -1:
                                            SecurityService.OpenModifyVerifyCode(SelectedFacility.Id);
                                            break;
                                        case -2:
                                            // invalid division assigned to user
                                            LoginMessage = DivisionNotAssigned;
                                            break;
                                        default:
                                            LoginMessage = InvalidCredentials;
                                            break;
                                    }
                                }
                                else
                                {
                                    // A null user or a blank Id shows the same message as a wrong
                                    // code.
                                    LoginMessage = InvalidCredentials;
                                }

                                LoginEnabled = true;
                                // Handlers are also removed on failure, so the next attempt
                                // attaches them again without stacking.
                                DefaultCommandCompletedObserver.OnCompleted();
                                ModuleManager.LoadModuleCompleted -= ModuleManagerLoadModuleCompleted;
                                ModuleManager.ModuleDownloadProgressChanged -= ModuleManagerModuleDownloadProgressChanged;
                                SetDefaultFocus = true;
                            }
                            stopwatch.Stop();
                            var elapsedMilleseconds = stopwatch.ElapsedMilliseconds;

                            var tracker = new AnalyticsTracker();
                            // Login time is reported only when AppContext holds a current
                            // division.
                            if (AppContext.CurrentDivision != null)
                            {
                                tracker.TrackLogin(AppContext.CurrentDivision.ID, elapsedMilleseconds);
                            }
                        });
                }
            }
            else
            {
                // This branch shows the invalid-credentials message without calling the service
                // and enables login again.
                LoginMessage = InvalidCredentials;
                AuthenticationFailed = true;
                Authenticating = false;
                LoginEnabled = true;
            }
        }
    }

    public class LoginViewModelValidator : AbstractValidator<LoginViewModel>
    {
        public LoginViewModelValidator()
        {
            
        }
    }
}
