/*
 * Persistent link between a clinic and a provider; the nullable DefaultProvider is set or cleared
 * by ClinicConfiguration.SetDefaultProvider.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public  class ClinicProviderEntity: AggregateRoot<string>
    {
        public virtual Clinic Clinic { get; set; }
        public virtual Person Provider { get; set; }
        public virtual bool? DefaultProvider { get; set; }

        
    }
}
