using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    /// <summary>
    /// Only supervisors may configure registration; clerks and view-only users are refused.
    /// </summary>
    public class CanConfigureRegistrationRule : IActionRule
    {
        /// <summary>
        /// Gets or sets the application context service.
        /// </summary>
        /// <value>
        /// The application context service.
        /// </value>
        [Import]
        public ApplicationContext AppContext { get; set; }

        /// <summary>
        /// Gets the name of the action.
        /// </summary>
        /// <value>The name of the action.</value>
        public string ActionName
        {
            get { return "CanConfigureRegistrationAction"; }
        }

        /// <summary>
        /// Performs the CanExecute() logic.
        /// </summary>
        /// <param name="flags">An array of flags.</param>
        /// <returns>Returns true if able to execute this action, false if not.</returns>
        public bool CanExecute(params object[] flags)
        {
            // Flags are not read, so this may be called with none.
            return AppContext.CurrentUser.Roles.Contains("RegistrationSupervisor");
        }
    }
}
