/*
 * Persistent link giving one person privileged-user status on one clinic; ClinicConfiguration adds
 * and removes these.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ClinicPrivilegedUserEntity : AggregateRoot<string>
    {
        public virtual Clinic Clinic { get; set; }
        public virtual Person PrivilegedUser { get; set; }
    }
}
