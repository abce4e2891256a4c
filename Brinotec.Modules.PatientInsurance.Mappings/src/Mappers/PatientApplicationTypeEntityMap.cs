/*
 * Maps PatientApplicationTypeEntity onto PATIENT_APPLICATION_TYPES, a key plus one
 * application-type string column.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class PatientApplicationTypeEntityMap : ClassMap<PatientApplicationTypeEntity>
    {
        public PatientApplicationTypeEntityMap()
        {
            Table("PATIENT_APPLICATION_TYPES");
            // Identity generation means the database assigns IEN on insert, so Id stays unset
            // until the entity is saved.
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.Applicationtype).Column("APPLICATION_TYPE").CustomType(typeof (NullStringType));
        }
    }
}
