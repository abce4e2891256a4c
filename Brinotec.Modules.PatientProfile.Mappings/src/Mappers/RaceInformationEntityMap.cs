/*
 * Maps a patient's race entries in RACE_INFORMATION_2c2_02, producing RowId with a custom
 * generator from the patient and race references and loading the lookups through separate selects.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class RaceInformationEntityMap : ClassMap<RaceInformationEntity>
    {
        public RaceInformationEntityMap()
        {
            // Key property names are passed as strings, so renaming Patient or Race on the entity
            // means updating them here.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof(CompositeIdentityGenerator),
                                            m => m.AddParam("key1Property", "Patient")
                                            .AddParam("key2Property", "Race"));
            Map(x => x.IEN).Column("IEN");
            References(x => x.Patient).Column("VA_PATIENT").NotFound.Ignore();
            References(x => x.Race).Column("RACE_INFORMATION").NotFound.Ignore().Fetch.Select();
            References(x => x.CollectionMethod).Column("METHOD_OF_COLLECTION").NotFound.Ignore().Fetch.Select();
            Table("RACE_INFORMATION_2c2_02");
        }
    }
}
