/*
 * Records the date, if any, on which a Medicare signature was obtained for a
 * PatientMedicareEligible record.
 */
using System;
using JetBrains.Annotations;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class ImpMsgFormMcrSigObtained : AggregateRoot<string>
    {
        public virtual PatientMedicareEligible PatientMedicareEligible { get; [UsedImplicitly] set; }

        public virtual DateTime? SigObtained { get; set; }
    }
}
