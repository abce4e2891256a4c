/*
 * Grants "CanPerformAdtActions" to users with the AdtClerk or AdtSupervisor role, the same pair
 * CanModifySiDnr checks; a user holding only AdtCoder gets false here.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Actions
{
    public class CanPerformAdtActionsRule : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanPerformAdtActions"; }
        }

        public bool CanExecute(params object[] flags)
        {
            User user = AppContext.CurrentUser;
            return user.Roles.Contains("AdtClerk") ||
                   user.Roles.Contains("AdtSupervisor");
        }
    }
}
