/*
 * Records a change of a patient's legal name: the new name, a document number, the type of proof
 * offered, who entered it and an optional change date. There is no logic, and every value is set
 * through properties.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PatientLegalName : AggregateRoot<long>
    {
        public PatientLegalName()
        {
        }

        #region Object Properties

        public virtual Patient Patient { get; set; }
        public virtual string PatientsNameChangedTo { get; set; }
        public virtual string DocumentNumber { get; set; }
        public virtual Person EnteredBy { get; set; }
        public virtual EligibilityModifiers ProofProvided { get; set; }
        public virtual DateTime? DateChanged { get; set; }

        #endregion

    }
}
