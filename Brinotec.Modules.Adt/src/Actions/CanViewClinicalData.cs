/*
 * Decides "CanViewClinicalData" by letting clerks and supervisors through first, then admitting
 * anyone else unless they are marked AdtNonClinical.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Actions
{
    public class CanViewClinicalData : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanViewClinicalData"; }
        }

        public bool CanExecute(params object[] flags)
        {
            User user = AppContext.CurrentUser;
            if (user.Roles.Contains("AdtClerk") ||
                   user.Roles.Contains("AdtSupervisor"))
            {
                return true;
            }

            // Reached only without the clerk and supervisor roles: a user with no roles gets true
            // and one with only AdtNonClinical gets false, while AdtClerk plus AdtNonClinical has
            // already returned true above.
            return (!user.Roles.Contains("AdtNonClinical"));
        }
    }
}
