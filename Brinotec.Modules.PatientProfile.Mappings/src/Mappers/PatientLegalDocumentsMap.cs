/*
 * Maps a patient's legal document record to Patients_legal_docs. It uses a database identity id,
 * dates stored through custom cache date types, and three references that tolerate missing rows.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;


namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
   public sealed class PatientLegalDocumentsMap : ClassMap<PatientLegalDocuments>
   {
       public PatientLegalDocumentsMap()
       {
           Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
           Map(x => x.Document).Column("DOCUMENT");
           Map(x => x.EffectiveDate).Column("EFFECTIVE_DATE").CustomType<CacheDateType>();
           Map(x => x.EndDate).Column("END_DATE").CustomType<CacheDateType>();
           Map(x => x.DateAddedToFile).Column("DATE_ADDED_TO_FILE").CustomType<CacheDateType>(); 
           // Only this column uses the date-time custom type. The other three dates use the date
           // type.
           Map(x => x.DatetimeOfEntry).Column("DATETIME_OF_ENTRY").CustomType<CacheDateTimeType>();
           References(x => x.LegalDocument).Column("LEGAL_DOCUMENT").NotFound.Ignore();
           // EnteredBy is loaded by a separate select, while the other two references keep the
           // default fetch.
           References(x => x.EnteredBy).Column("ENTERED_BY").Fetch.Select().NotFound.Ignore();
           References(x => x.Patient).Column("Patient").NotFound.Ignore();
           Table("Patients_legal_docs");

       }
       
   }
}
