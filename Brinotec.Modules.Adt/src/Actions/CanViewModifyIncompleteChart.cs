/*
 * Grants "CanViewModifyIncompleteChart" to AdtCoder or AdtSupervisor users, the same roles
 * CanEditIncompleteChartRule checks, so the view and edit keys give every user the same answer.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Actions
{
    public class CanViewModifyIncompleteChart : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanViewModifyIncompleteChart"; }
        }

        public bool CanExecute(params object[] flags)
        {
            User user = AppContext.CurrentUser;
            // An AdtClerk holding neither of these roles falls through to false.
            if (user.Roles.Contains("AdtCoder") ||
                    user.Roles.Contains("AdtSupervisor"))
            {
                    return true;
            }

            return false;
        }
    }
}
