/*
 * Grants "CanViewSupervisorReports" only when the current user holds AdtSupervisor, the same check
 * as the ward configuration rule; every other user, including one with only AdtClerk or AdtCoder,
 * gets false.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.Adt.Actions
{
    public class CanViewSupervisorReports : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanViewSupervisorReports"; }
        }

        public bool CanExecute(params object[] flags)
        {
            if (AppContext.CurrentUser.Roles.Contains("AdtSupervisor"))
            {
                return true;
            }

            return false;
        }
    }
}
