/*
 * Grants the "CanEditIncompleteChart" action when the current user holds the AdtCoder or
 * AdtSupervisor role; the roles are read on each CanExecute call, so a role change counts from the
 * next check.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Actions
{
    public class CanEditIncompleteChartRule : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanEditIncompleteChart"; }
        }

        public bool CanExecute(params object[] flags)
        {
            User user = AppContext.CurrentUser;
            return user.Roles.Contains("AdtCoder") ||
                   user.Roles.Contains("AdtSupervisor");
        }
    }
}
