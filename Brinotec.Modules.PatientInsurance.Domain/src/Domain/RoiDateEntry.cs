/*
 * Stores one release-of-information date for an insured patient, keyed by a string id.
 */
using System;

using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class RoiDateEntry : AggregateRoot<string>
    {
        public virtual InsuredPatient Patient { get; set; }
        public virtual DateTime ReleaseOfInformationDate { get; set; }
    }
}
