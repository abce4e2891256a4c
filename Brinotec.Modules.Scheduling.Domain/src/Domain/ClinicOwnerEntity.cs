/*
 * Persistent link between a clinic parameter record and the person who owns it.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ClinicOwnerEntity : AggregateRoot<string>
    {
        public virtual ClinicParameter ClinicParameter { get; set; }
        public virtual Person Owner { get; set; }
    }
}
