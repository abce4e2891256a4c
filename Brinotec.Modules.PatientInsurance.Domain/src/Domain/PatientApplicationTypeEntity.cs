/*
 * Holds a named patient application type that can be renamed through ChangeApplicationType.
 */
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientApplicationTypeEntity :AggregateRoot<long>
    {
        public virtual string Applicationtype { get; set; }

        public virtual void ChangeApplicationType(string applicationtype)
        {
            Applicationtype = applicationtype;
        }
    }
}
