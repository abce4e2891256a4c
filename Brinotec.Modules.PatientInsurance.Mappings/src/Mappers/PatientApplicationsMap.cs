/*
 * Maps a patient's application record to PATIENT_APPLICATIONS, linking it to one patient and to a
 * lazily loaded set of obtained-application dates.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class PatientApplicationsMap: ClassMap<PatientApplications>
    {
        public PatientApplicationsMap()
        {

            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            // NotFound.Ignore leaves Patient null when PATIENT_NAME points at no existing row.
            References(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();
            // Inverse leaves the child side to write PATIENT_APPLICATIONS; cascade saves new or
            // changed children with this record.
            HasMany(x => x.DateApplicationObtained).KeyColumn("PATIENT_APPLICATIONS")
                .Inverse().Cascade.SaveUpdate().LazyLoad().AsBag();
            
            Table("PATIENT_APPLICATIONS");
        }
    }
}
