/*
 * Decides whether the current user may edit a clinic. Supervisors always may. Clerks may only when
 * the resource-user list passed as the first flag holds an entry with their user id and
 * CanModifySchedule set. Any other user is refused.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Actions
{
    [Export]
    public class CanEditClinicRule : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get
            {
                return "CanEditClinicAction";
            }
        }

        public bool CanExecute(params object[] flags)
        {
            // The flag check runs before any role test, so even a supervisor gets
            // ArgumentNullException when the array is null or empty.
            if(flags == null || flags.Length == 0)
            {
                throw new ArgumentNullException();
            }

            // A first flag of any other type becomes null, which refuses clerks but does not
            // affect supervisors.
            var clinicResourceUsers = flags[0] as List<ResourceUserModel>;

            var user = AppContext.CurrentUser;
            if (user.Roles.Contains("SchedulingSupervisor"))
            {
                return true;
            }

            return clinicResourceUsers != null && user.Roles.Contains("SchedulingClerk")
                && clinicResourceUsers.Any(x => x.User.Id == AppContext.CurrentUser.Id && x.CanModifySchedule);
        }
    }
}
