/*
 * Links a Person to a ClinicParameter with an OverbookLevel; ClinicParameter creates, updates and
 * removes these records.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class OverbookUserEntity : AggregateRoot<string>
    {
        public virtual ClinicParameter ClinicParameter { get; set; }
        public virtual Person User { get; set; }
        public virtual OverbookLevel OverbookLevel { get; set; }
    }
}
