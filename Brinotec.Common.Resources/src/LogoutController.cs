/*
 * Ends the forms-authentication session on POST by signing out, which drops the forms ticket
 * cookie. Whatever the body holds, the answer is true.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Core;
using System.Web.Security;

namespace Brinotec.Common.Resources
{
    #region Logout Controller

    /// <summary>
    /// Encapulates operation for logging the user out of the portal
    /// </summary>
    public class LogoutController : ApiController
    {

        #region POST methods

        /// <summary>
        /// Logouts the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>true on success; false otherwise</returns>
         [HttpPost]
        public bool Logout([FromBody]string userName)
        {
            FormsAuthentication.SignOut();

            // This never returns false; any failure surfaces as an exception instead.
            return true;
        }
        #endregion
    }

    #endregion
}
