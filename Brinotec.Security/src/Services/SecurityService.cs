/*
 * Runs the client's login, logout, verify-code change and e-signature checks against the server
 * through WebPostContext posts that share AppContext's host and cookie. Login, ModifyVerifyCode
 * and VerifyESignature each start their post at once. Each keeps the caller's observer in a field
 * when its returned observable is subscribed, and pushes the outcome to that observer when the
 * server's response completes. Login swaps the user's access and verify codes for salted HMAC
 * hashes from GenerateHash, so Verify and ModifyVerifyCode compare hashes made in the same run.
 * Logout clears the session state and leaves the application.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;
using QueryProvider;
using Brinotec.Security.Views;

namespace Brinotec.Security.Services
{
    [Export(typeof(ISecurityService))]
    public class SecurityService : ISecurityService
    {
        #region Observers

        /// <summary>
        /// Set when the observable from Login is subscribed; the login response's error and
        /// completion handlers report through it, so a subscriber must be attached before the
        /// response completes.
        /// </summary>
        protected IObserver<User> LoginCompletedObserver;
        #endregion
        //===============================================================
        #region Fields

        // A new random salt for each run of the client: the hashes are kept only in memory for this
        // session's checks, so none can be worked out ahead.
        private static readonly byte[] PasswordSalt = Guid.NewGuid().ToByteArray();
        /// <summary>
        /// True while a logout post is in flight; repeat Logout calls return at once until the post
        /// fails or completes.
        /// </summary>
        private bool logoutProgress = false;

        #endregion
        //===============================================================
        #region MEF Import

        [Import]
        public IRegionManager RegionManager { get; set; }
        [Import]
        public PopupUseCaseService PopupService { get; set; }

        
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public ApplicationContext AppContext { get; set; }
        //===============================================================
       
        #endregion

        /// <summary>
        /// Used to create the hash of a password 
        /// </summary>
        /// <param name="thisPassword">the verify code being hashed</param>
        /// <returns>the hashed password</returns>
        private string GenerateHash(string thisPassword)
        {
            // convert the password to UpperCase...
            thisPassword = thisPassword.ToUpper();

            // Create the hashes ...
            byte[] key = new byte[64];
            HMACSHA256 hmac;

            // The key is derived from the code with this run's salt, then used to HMAC that same
            // code; equal inputs give equal hashes within the run, which is what Verify relies on.
            var pdkbdf = new Rfc2898DeriveBytes(thisPassword, PasswordSalt);
            // 64 bytes are drawn using the library's default iteration count; since the code was
            // upper-cased first, "abc" and "ABC" give the same key and the same hash.
            key = pdkbdf.GetBytes(64);
            hmac = new HMACSHA256(key);
            var passBytes = Encoding.UTF8.GetBytes(thisPassword);
            var hash = hmac.ComputeHash(passBytes);

            // produce Hex values for output
            var hexDigits = new StringBuilder();
            // Each of the 32 HMAC-SHA256 bytes becomes two lowercase hex digits, so every hash is
            // a 64-character string.
            foreach (var b in hash)
                hexDigits.Append(b.ToString("x2").ToLower());
            return hexDigits.ToString();
        }
        /// <summary>
        /// Method for logging in
        /// </summary>
        /// <param name="userName">The given userName</param>
        /// <param name="password">The given password</param>
        /// <param name="facilityId">The facility your logging into</param>
        /// <returns> An observable that yields the logged in user </returns>
        public IObservable<User> Login(string userName, string password, string facilityId)
        {
            // The codes are posted as typed; they are hashed only after the reply, for local
            // comparison.
            var credentials = new Credentials { AccessCode = userName, VerifyCode = password , FacilityId = facilityId};

            WebPostContext<Credentials, User> loginContext = new WebPostContext<Credentials, User>("Login", AppContext.HostUri, AppContext.Cookie);
            var operationResult = loginContext.Post(credentials);
            var response = operationResult.Entity;
            User returnedUser = null;

            // The last user pushed by the response is kept for the completion handler; an error
            // goes straight to the caller's observer.
            response.Subscribe(p => { returnedUser = p; }, error => LoginCompletedObserver.OnError(error), () =>
            {
                // The returned user's codes are replaced with this run's hashes, so hashes of
                // later input from the same run can be compared with them.
                returnedUser.AccessCode = GenerateHash(userName);
                returnedUser.VerifyCode = GenerateHash(password);
                // Out of browser, the session cookie from the post is added to AppContext's
                // container under BaseUri; in the browser it is left alone.
                var cookieUri = AppContext.BaseUri;

                //Collect the cookie from operation result.
                if (Application.Current.IsRunningOutOfBrowser)
                    AppContext.Cookie.Add(cookieUri, operationResult.Cookie);
                LoginCompletedObserver.OnNext(returnedUser);
                LoginCompletedObserver.OnCompleted();
            });
            // Subscribing only records the observer, and its disposer does nothing; the post has
            // already started above, whether anyone subscribes or not.
            return Observable.Create<User>
                (
                    (x) =>
                    {
                        LoginCompletedObserver = x;
                        return () => {  };
                    }
                );
        }

        public void Logout()
        {
            WebPostContext<string, bool> logoutContext = new WebPostContext<string, bool>("Logout", AppContext.HostUri, AppContext.Cookie);

            // A call made while a logout is pending returns here, before anything is posted.
            if(logoutProgress)
                return;

            logoutProgress = true;

            var logoutResult = logoutContext.Post(AppContext.CurrentUser.Name);
            var logoutResponse = logoutResult.Entity;

            // Values are ignored; only completion counts as a finished logout.
            logoutResponse.Subscribe(
                r =>
                {
                    
                },
                e =>
                {
                    logoutProgress = false;
                },
                () =>
                {
                    logoutProgress = false;
                    AppContext.Cookie = null;
                    AppContext.CurrentUser = null;
                    AppContext.LoggedInFacility = null;

                    if (Application.Current.IsRunningOutOfBrowser)
                    {
                        Application.Current.MainWindow.Close();
                    }
                    else
                    {
                        // The host's path is cut from its absolute URI and /Default.aspx is
                        // appended; for a HostUri whose path is /app/svc, only the scheme and host
                        // remain, so the page loads from the site root.
                        System.Windows.Browser.HtmlPage.Window.Navigate(new Uri(AppContext.HostUri.AbsoluteUri.Replace(AppContext.HostUri.AbsolutePath, "") + "/Default.aspx"));
                    }
                });
        }

        public bool Verify(string password)
        {
            // Login and ModifyVerifyCode store verify codes as hashes, so the typed code is hashed
            // the same way (case-insensitively) and the strings compared; CurrentUser must be set.
            return AppContext.CurrentUser.VerifyCode.Equals(this.GenerateHash(password));
        }

        public void OpenModifyVerifyCode( string facilityId)
        {
            PopupService.OpenChildUseCase<ModifyVerifyCodeView>("ModifyVerifyCodeView", facilityId);
        }

        #region Observers

        protected IObserver<string> ModifyVerifyCodeObserver;

        #endregion

        public IObservable<string> ModifyVerifyCode(string accessCode, string oldVerifyCode, string verifyCode, string facilityId)
        {
            var modifyCredentials = new ModifyCredentials { AccessCode = accessCode, OldVerifyCode = oldVerifyCode, NewVerifyCode = verifyCode, FacilityId = facilityId };

            var modificationContext = new WebPostContext<ModifyCredentials, string>("Credentials", AppContext.HostUri, AppContext.Cookie);
            var result = modificationContext.Post(modifyCredentials).Entity;
            string returnResult = null;
            
            result.Subscribe(p => { returnResult = p; }, error => ModifyVerifyCodeObserver.OnError(error), () =>
            {
                // A reply of "1" counts as success; the cached hash is then refreshed only when
                // the entered access code hashes to the logged-in user's, so a change for another
                // account leaves CurrentUser untouched.
                if (AppContext.CurrentUser != null && !string.IsNullOrEmpty(returnResult) && returnResult == "1")
                {
                    if (AppContext.CurrentUser.AccessCode.Equals(GenerateHash(accessCode)))
                        AppContext.CurrentUser.VerifyCode = GenerateHash(verifyCode);
                }
                // The raw reply is forwarded whether or not it reports success, leaving its
                // meaning to the caller.
                ModifyVerifyCodeObserver.OnNext(returnResult);
                ModifyVerifyCodeObserver.OnCompleted();
            });
            return Observable.Create<string>
                (
                    (x) =>
                    {
                        ModifyVerifyCodeObserver = x;
                        return () => {  };
                    }
                );
        }

        public void OpenVerifyESignature(Action callback)
        {
            PopupService.OpenChildUseCase<VerifyESignatureView>("VerifyESignatureView", callback);
        }

        #region Observers

        protected IObserver<bool> VerifyESignatureObserver;

        #endregion

        /// <summary>
        /// Method for Verify E-Sigature
        /// </summary>
        /// <param name="eSignature">ESignature</param>
        /// <returns>True or False</returns>
        public IObservable<bool> VerifyESignature(string eSignature)
        {
            Brinotec.Common.Models.VerifyESignature verifyAttributes = new Brinotec.Common.Models.VerifyESignature() { ESignatures = eSignature };

            // This post carries the division, user id, logged-in facility and roles, so
            // CurrentDivision, CurrentUser and LoggedInFacility must all be set.
            WebPostContext<Brinotec.Common.Models.VerifyESignature, bool> verifyContext = new WebPostContext<Brinotec.Common.Models.VerifyESignature, bool>("VerifyESignature", AppContext.CurrentDivision.ID, AppContext.HostUri,
                AppContext.Cookie,AppContext.CurrentUser.Id,AppContext.LoggedInFacility.Id,AppContext.CurrentUser.Roles );

            var verifyResult = verifyContext.Post(verifyAttributes).Entity;
            bool returnResult = false;

            verifyResult.Subscribe(p => { returnResult = p; }, error => VerifyESignatureObserver.OnError(error), () =>
                {
                    // Only a true reply stores the signature on the current user.
                    if (AppContext.CurrentUser != null && returnResult)
                    {
                        AppContext.CurrentUser.ESignature = eSignature;
                    }
                    VerifyESignatureObserver.OnNext(returnResult);
                    VerifyESignatureObserver.OnCompleted();
                });
            return Observable.Create<bool>
                (
                    (x) =>
                    {
                        VerifyESignatureObserver = x;
                        return () => {  };
                    }
                );
        }

        
    }
}
