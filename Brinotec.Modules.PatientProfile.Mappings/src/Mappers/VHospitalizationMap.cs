/*
 * Maps hospitalization visits to V_HOSPITALIZATION with an identity id, the discharge date and
 * type, the preliminary cause of death and the patient link.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    
    public class VHospitalizationMap: ClassMap<VHospitalization> 
    {

        public VHospitalizationMap()
        
        {

            Table("V_HOSPITALIZATION");
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            Map(x => x.DateOfDischarge).Column("DATE_OF_DISCHARGE").CustomType<CacheDateType>();
            // The patient foreign key is in the PATIENT_NAME column. Unlike several other maps,
            // this reference does not ignore a missing patient row.
            References(x => x.Patient).Column("PATIENT_NAME");
            Map(x => x.PreliminaryCauseOfDeath).Column("PRELIMINARY_CAUSE_OF_DEATH").CustomType<NullStringType>();
            Map(x => x.DischargeType).Column("DISCHARGE_TYPE");

        }


    }
    
}
