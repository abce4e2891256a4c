/*
 * One access block of a resource: start and end times, a slot count and an access type, identified
 * by a long key from Entity<long>.
 */
using System;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class AccessBlockEntity : Entity<long>
    {
        public virtual Resource Resource { get; set; }
        public virtual DateTime StartTime { get; set; }
        public virtual DateTime EndTime { get; set; }
        public virtual int Slots { get; set; }
        public virtual AccessType AccessType { get; set; }
    }
}
