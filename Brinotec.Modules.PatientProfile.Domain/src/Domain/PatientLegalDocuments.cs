/*
 * Records one legal document on file for a patient, with optional effective, end and filed dates,
 * who entered it and its document kind. Only DatetimeOfEntry is non-nullable, so it holds the
 * default DateTime when never set.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PatientLegalDocuments : Entity<long>
    {
        public PatientLegalDocuments()
        {
        }

        #region Object Properties

        public virtual Patient Patient { get; set; }
        public virtual string Document { get; set; }
        public virtual DateTime? EffectiveDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual DateTime? DateAddedToFile { get; set; }
        public virtual DateTime DatetimeOfEntry { get; set; }
        public virtual EligibilityModifiers LegalDocument { get; set; }
        public virtual Person EnteredBy { get; set; }

        #endregion

    }
}
