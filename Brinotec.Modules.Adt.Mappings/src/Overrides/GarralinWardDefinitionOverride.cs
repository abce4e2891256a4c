using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    /// <summary>
    /// Overrides the automapped GarralinWardDefinition so its properties bind to the GARRALIN_WARD_DEFINITION
    /// table columns instead of the names FluentNHibernate would derive.
    /// </summary>
    public class GarralinWardDefinitionOverride : IAutoMappingOverride<GarralinWardDefinition>
    {
        public void Override(AutoMapping<GarralinWardDefinition> mapper)
        {
            mapper.Table("GARRALIN_WARD_DEFINITION");

            mapper
                .Id(x => x.ID)
                .Column("ROWID");
            mapper.Map(x => x.Ward).Column("WARD_NAME");
            mapper.Map(x => x.Abbreviation).Column("ABBREVIATION");
            
            // Inactive goes through InactiveActiveType rather than a plain column map, so the
            // stored value is converted by that type, not read as a raw column value.
            mapper.Map(x => x.Inactive).Column("INACTIVE").CustomType<InactiveActiveType>();
            
            // ICUSCU_WARD and PROGRESSIVE_CARE_UNIT are stored as zero/one flags, so both go
            // through ZeroOneType.
            mapper.Map(x => x.IcuScuWard).Column("ICUSCU_WARD").CustomType<ZeroOneType>();
            
            mapper.Map(x => x.NumberOfIcuScuBeds).Column("ICUSCU_BEDS");
            mapper.Map(x => x.NumberOfPcuBeds).Column("PCU_BEDS");
            
            mapper.Map(x => x.ProgressiveCareUnit).Column("PROGRESSIVE_CARE_UNIT").CustomType<ZeroOneType>();

            mapper.Map(x => x.NumberOfAdultMedicalBeds).Column("ADULT_MEDICAL_BEDS");
            mapper.Map(x => x.NumberOfAdultSurgicalBeds).Column("ADULT_SURGICAL_BEDS");
            mapper.Map(x => x.NumberOfPediatricMedicalBeds).Column("PEDIATRIC_MEDICAL_BEDS");
            mapper.Map(x => x.NumberOfPediatricSurgicalBeds).Column("PEDIATRIC_SURGICAL_BEDS");
            mapper.Map(x => x.NumberOfObstetricBeds).Column("OBSTETRIC_BEDS");
            mapper.Map(x => x.NumberOfNewbordBeds).Column("NEWBORN_BEDS");
            mapper.Map(x => x.NumberOfTuberculosisBeds).Column("TUBERCULOSIS_BEDS");
            mapper.Map(x => x.NumberOfSubstanceAbuseBeds).Column("ALCOHOLSUBSTANCE_ABUSE_BEDS");
            mapper.Map(x => x.NumberOfMentalHealthBeds).Column("MENTAL_HEALTH_BEDS");


            // Authorization dates are joined on the GARRALIN_WARD_DEFINITION column and loaded lazily
            // through the camel-case backing field, so the collection is only read when first
            // touched.
            mapper.HasMany(x => x.AuthorizationDates).KeyColumn("GARRALIN_WARD_DEFINITION").Access.CamelCaseField().LazyLoad();
        }
    }
}
