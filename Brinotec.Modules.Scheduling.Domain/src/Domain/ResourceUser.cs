/*
 * Per user and resource pair, stores the user's rights on that resource: overbook, modify
 * schedule, modify appointments and a nullable master-overbook flag.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ResourceUser : Entity<long>
    {
        public virtual Person User { get; set; }

        public virtual Resource Resource { get; set; }

        public virtual bool Overbook { get; set; }

        public virtual bool ModifySchedule { get; set; }

        public virtual bool ModifyAppointments { get; set; }
        public virtual bool? MasterOverbook { get; set; }
    }
}
