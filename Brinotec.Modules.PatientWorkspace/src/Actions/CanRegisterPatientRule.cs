using System;
using System.ComponentModel.Composition;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    public class CanRegisterPatientRule : IActionRule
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
            get { return "CanRegisterPatientAction";}
        }

        /// <summary>
        /// Performs the current action.
        /// </summary>
        /// <param name="flags">The list of possible missing arguments.</param>
        /// <returns>true if the logic succeeds; otherwise, false.</returns>
        public bool CanExecute(params object[] flags)
        {
            User currentUser = AppContext.CurrentUser;

            // View-only wins even when the user also holds a clerk or supervisor role.
            if (currentUser.Roles.Contains("RegistrationViewOnly"))
            {
                return false;
            }
            
            // Any user without one of these two roles, including one with no registration role at
            // all, is refused.
            if (currentUser.Roles.Contains("RegistrationSupervisor")
                || currentUser.Roles.Contains("RegistrationClerk"))
            {
                return true;
            }

            return false;
        }
    }
}
