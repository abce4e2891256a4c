/*
 * Maps FacilityTreatingSpecialty onto IEN, ABBREVIATION and SPECIALTY, drops two properties from
 * persistence, and attaches its EffectiveDates collection.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class FacilityTreatingSpecialtyOverride : IAutoMappingOverride<FacilityTreatingSpecialty>
    {
        public void Override(AutoMapping<FacilityTreatingSpecialty> mapping)
        {
            mapping.Id(x => x.ID).Column("IEN");
            mapping.Map(x => x.Code).Column("ABBREVIATION");
            mapping.Map(x => x.Specialty).Column("SPECIALTY");
            // IsObservation and DisplayName are excluded, so NHibernate never selects or writes
            // columns for them.
            mapping.IgnoreProperty(x => x.IsObservation);
            mapping.IgnoreProperty(x => x.DisplayName);

            // Child rows are matched by their FACILITY_TREATING_SPECIALTY column. NHibernate fills
            // the camel-case backing field and loads the collection with its own SELECT rather
            // than a join.
            mapping.HasMany(x => x.EffectiveDates)
                .KeyColumn("FACILITY_TREATING_SPECIALTY")
                .Access.CamelCaseField()
                .Fetch.Select();
        }
    }
}
