/*
 * Holds a location used in eligibility transactions: its name, phone and address, the facility,
 * federal tax and Medicare identifiers, the owning Institution, and the transactions that
 * reference it.
 */
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class EligibilityLocationEntity : Entity<string>
    {
        public virtual string Name { get; set; }
        public virtual string ShortName { get; set; }
        public virtual string Phone { get; set; }
        public virtual string Street { get; set; }
        public virtual string City { get; set; }
        public virtual State State { get; set; }
        public virtual string ZipCode { get; set; }
        public virtual string FacilityCode { get; set; }
        public virtual string FederalTaxNumber { get; set; }
        public virtual string MedicareNumber { get; set; }
        public virtual Institution Institution { get; set; }
        /// <summary>
        /// No constructor initializes this list, so it is null until it is assigned.
        /// </summary>
        public virtual IList<EligibilityTransactionEntity> EligibilityTransactions { get; set; }
    }
}
