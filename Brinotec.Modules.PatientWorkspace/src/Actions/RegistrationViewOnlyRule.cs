/*
 * Treats the current user as view-only when they hold the RegistrationViewOnly role, or when they
 * hold neither the clerk nor the supervisor role. CanEditPatientRule negates it, so only clerks or
 * supervisors without RegistrationViewOnly can edit.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    [Export]
    public class RegistrationViewOnlyRule : IActionRule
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
            get { return "RegistrationViewOnlyAction"; }
        }
        
        public bool CanExecute(params object[] flags)
        {
            User currentUser = AppContext.CurrentUser;

            // This check comes first, so a user who holds RegistrationViewOnly alongside a clerk
            // or supervisor role is still view-only.
            if (currentUser.Roles.Contains("RegistrationViewOnly"))
            {
                return true;
            }
            
            if (!currentUser.Roles.Contains("RegistrationClerk")
                && !currentUser.Roles.Contains("RegistrationSupervisor"))
            {
                return true;
            }

            return false;
        }
    }
}
