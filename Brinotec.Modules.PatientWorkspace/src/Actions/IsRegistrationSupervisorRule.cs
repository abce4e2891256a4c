using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    /// <summary>
    /// Grants only to users with the RegistrationSupervisor role.
    /// </summary>
    public class IsRegistrationSupervisorRule : IActionRule
    {
        /// <summary>
        /// Gets or sets the application context service.
        /// </summary>
        /// <value>
        /// The application context service.
        /// </value>
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "IsRegistrationSupervisorAction"; }
        }

        /// <summary>
        /// Performs the current action.
        /// </summary>
        /// <param name="flags">An array of flags.</param>
        public bool CanExecute(params object[] flags)
        {
            // Same test as CanConfigureRegistrationRule under a different action name; flags are
            // ignored.
            if (!AppContext.CurrentUser.Roles.Contains("RegistrationSupervisor"))
            {
                return false;
            }

            return true;
        }
    }
}
