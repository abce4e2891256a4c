/*
 * Maps a patient's guarantor record to the GUARANTOR table, whose IEN key is copied from the
 * referenced Patient's identifier rather than generated.
 */
using Brinotec.Common.Models;
using FluentNHibernate.Mapping;
using NHibernate.Type;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class PatientGuarantorMap : ClassMap<PatientGuarantor>
    {
        public PatientGuarantorMap()
        {
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");

            References<Patient>(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();

            // SaveUpdate saves new and changed entries with the guarantor but does not delete
            // entries removed from the bag.
            HasMany(x => x.PatientGuarantorEntries)
                .KeyColumn("GUARANTOR")
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();

            Table("GUARANTOR");
        }
    }
}
