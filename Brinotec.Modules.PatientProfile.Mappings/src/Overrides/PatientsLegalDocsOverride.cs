/*
 * Maps PatientsLegalDocs to Patients_legal_docs. It covers the DOCUMENT column, three date columns
 * and one date-time column, along with references for LegalDocument, EnteredBy and Patient.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class PatientsLegalDocsOverride : IAutoMappingOverride<PatientsLegalDocs>
    {
        public void Override(AutoMapping<PatientsLegalDocs> mapping)
        {
			mapping.Map(x => x.Document).Column("DOCUMENT");
			// The date-only columns use CacheDateType, while DATETIME_OF_ENTRY below uses
			// CacheDateTimeType.
			mapping.Map(x => x.EffectiveDate).Column("EFFECTIVE_DATE").CustomType<CacheDateType>();
			mapping.Map(x => x.EndDate).Column("END_DATE").CustomType<CacheDateType>();
			mapping.Map(x => x.DateAddedToFile).Column("DATE_ADDED_TO_FILE").CustomType<CacheDateType>();
			mapping.Map(x => x.DatetimeOfEntry).Column("DATETIME_OF_ENTRY").CustomType<CacheDateTimeType>();
			// A key with no matching row in any of these three references loads as null instead of
			// raising an error.
			mapping.References(x => x.LegalDocument).Column("LEGAL_DOCUMENT").NotFound.Ignore();
			// EnteredBy is fetched with a separate select rather than a join.
			mapping.References(x => x.EnteredBy).Column("ENTERED_BY").Fetch.Select().NotFound.Ignore();
			mapping.References(x => x.Patient).Column("Patient").NotFound.Ignore();
			mapping.Table("Patients_legal_docs");

        }
    }
}
