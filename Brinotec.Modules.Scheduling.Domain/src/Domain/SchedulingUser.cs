/*
 * Tracks which clinics a scheduling user may work in. A clinic without a configuration is not
 * added and raises no event. When the configuration restricts access, the clinic is added only if
 * this user is among its privileged users; otherwise UserIsNotPrivileged is raised.
 * AccessibleResources is not created here and must be assigned before adding or removing.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class SchedulingUser : AggregateRoot<Int64>
    {
        public SchedulingUser() : base()
        { }

        public virtual IList<Clinic> AccessibleResources { get; set; }

        public virtual void AddAccessibleResource(Clinic clinic)
        {
            ClinicConfiguration clinicConfiguration = clinic.ClinicConfiguration;

            if (clinicConfiguration != null)
            {
                // Any non-null ProhibitAccessToClinic, whatever its value, switches on the
                // privileged-user check.
                if (clinicConfiguration.ProhibitAccessToClinic != null)
                {
                    // Compares each privileged user's Id with this user's numeric Id as a string,
                    // so Id 42 matches "42".
                    if (clinicConfiguration.PrivilegedUsers.Any(x => x.PrivilegedUser.Id== this.Id.ToString()))
                    {
                        AddResource(clinic);
                    }
                    else
                    {
                        DomainEvents.Raise(new UserIsNotPrivileged { UserId = this.Id, ClinicId = clinic.Id });
                    }
                }
                else
                {
                    AddResource(clinic);
                }
            }
        }

        public virtual void RemoveAccessibleResource(Clinic clinic)
        {
            AccessibleResources.Remove(clinic);
        }

        #region Private Methods

        private void AddResource(Clinic clinic)
        {
            // Contains keeps the same clinic from being listed twice.
            if (!AccessibleResources.Contains(clinic))
            {
                AccessibleResources.Add(clinic);
            }
        }

        #endregion
    }
}
