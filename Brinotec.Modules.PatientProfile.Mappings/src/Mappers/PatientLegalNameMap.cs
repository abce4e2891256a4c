/*
 * Maps patient name-change records to Patient_Name_Changes. Each record has an identity id, the
 * new name, a document number, the change date, and references to the proof, the entering user and
 * the patient.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;


namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
   public sealed class PatientLegalNameMap : ClassMap<PatientLegalName>
   {
       public PatientLegalNameMap()
       {
           Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
           Map(x => x.PatientsNameChangedTo).Column("PATIENTS_NAME_CHANGED_TO");
           Map(x => x.DocumentNumber).Column("DOCUMENT_NUMBER");  
           Map(x => x.DateChanged).Column("DATE_CHANGED").CustomType<CacheDateType>();
           // A proof, user or patient id with no matching row loads as null rather than throwing.
           References(x => x.ProofProvided).Column("PROOF_PROVIDED").NotFound.Ignore();
           References(x => x.EnteredBy).Column("ENTERED_BY").Fetch.Select().NotFound.Ignore();
           References(x => x.Patient).Column("Patient").NotFound.Ignore();
           Table("Patient_Name_Changes");

       }
       
   }
}
