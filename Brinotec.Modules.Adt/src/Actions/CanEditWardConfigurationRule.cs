/*
 * Grants the action keyed "CanEditWardConfigurationAction" only to AdtSupervisor users; callers
 * must ask for that exact string, including the "Action" suffix that the class name lacks.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.Adt.Actions
{
    public class CanEditWardConfigurationRule : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanEditWardConfigurationAction"; }
        }

        public bool CanExecute(params object[] flags)
        {
            return AppContext.CurrentUser.Roles.Contains("AdtSupervisor");
        }
    }
}
