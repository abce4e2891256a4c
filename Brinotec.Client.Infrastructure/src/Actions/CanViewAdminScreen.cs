/*
 * Grants the "CanViewAdminScreen" action only when a user is logged in and that user's role list
 * contains the exact, case-sensitive string "Admin". With no current user it returns false, and
 * the flags argument is ignored.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;


namespace Brinotec.Client.Infrastructure.Actions
{
    public class CanViewAdminScreen : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        #region IActionRule Members

        public string ActionName
        {
            get { return "CanViewAdminScreen"; }
        }

        public bool CanExecute(params object[] flags)
        {
            User user = AppContext.CurrentUser;
            if (user == null) return false;

            return user.Roles.Contains("Admin");
        }

        #endregion
    }
}
