/*
 * Stores an insurer or guarantor's name, mailing address and insurer type, and can report whether
 * the address is usable.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class InsurerGuarantor : AggregateRoot<long>
    {
        public virtual string Name { get; set; }

        public virtual string Street { get; set; }

        public virtual string City { get; set; }

        public virtual State State { get; set; }

        public virtual string Zip { get; set; }
        public virtual InsurerType InsurerType { get; set; }
        public virtual TypeOfInsurer TypeOfInsurer { get; set; }

        /// <summary>
        /// Returns true only when Street, City and Zip are all non-blank and State is set. A Street
        /// of "  " returns false. Name is not checked.
        /// </summary>
        public virtual bool IsAddressComplete()
        {
            return !(string.IsNullOrWhiteSpace(Street) || string.IsNullOrWhiteSpace(City) || string.IsNullOrWhiteSpace(Zip) || State == null);
        }
    }
}
