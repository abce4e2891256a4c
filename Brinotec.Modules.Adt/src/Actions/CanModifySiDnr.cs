/*
 * Grants "CanModifySiDnr" to users holding AdtClerk or AdtSupervisor.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Actions
{
    public class CanModifySiDnr : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanModifySiDnr"; }
        }

        public bool CanExecute(params object[] flags)
        {
            // AppContext is set by MEF composition, so on an instance built outside the container
            // it is still null when this line reads it.
            User user = AppContext.CurrentUser;
            return (user.Roles.Contains("AdtClerk") ||
                   user.Roles.Contains("AdtSupervisor"));
        }
    }
}
