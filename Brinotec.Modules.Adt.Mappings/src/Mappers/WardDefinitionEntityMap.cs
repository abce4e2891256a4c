/*
 * Maps ward definitions to GARRALIN_WARD_DEFINITION. The table shares its key with the ward
 * location: the Id is copied from the referenced WardLocation, and the location's one-to-one
 * WardDefinition maps the other side. Flags go through custom column types, and bed counts map as
 * plain columns.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class WardDefinitionEntityMap : ClassMap<WardDefinitionEntity>
    {
        public WardDefinitionEntityMap()
        {
            Table(@"GARRALIN_WARD_DEFINITION");
            // The foreign generator takes the Id from the WardLocation property at save time, so
            // that reference must be set before a definition is saved.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("WardLocation");
            Map(x => x.Abbreviation).Column("ABBREVIATION").CustomType(typeof(NullStringType));
            Map(x => x.Inactive).Column("INACTIVE").CustomType(typeof(InactiveActiveType));
            Map(x => x.IcuScuWard).Column("ICUSCU_WARD").CustomType(typeof(ZeroOneType));
            Map(x => x.NumberOfIcuScuBeds).Column("ICUSCU_BEDS");
            Map(x => x.NumberOfPcuBeds).Column("PCU_BEDS");
            Map(x => x.ProgressiveCareUnit).Column("PROGRESSIVE_CARE_UNIT").CustomType(typeof(ZeroOneType));
            Map(x => x.NumberOfAdultMedicalBeds).Column("ADULT_MEDICAL_BEDS");
            Map(x => x.NumberOfAdultSurgicalBeds).Column("ADULT_SURGICAL_BEDS");
            Map(x => x.NumberOfPediatricMedicalBeds).Column("PEDIATRIC_MEDICAL_BEDS");
            Map(x => x.NumberOfPediatricSurgicalBeds).Column("PEDIATRIC_SURGICAL_BEDS");
            Map(x => x.NumberOfObstetricBeds).Column("OBSTETRIC_BEDS");
            Map(x => x.NumberOfNewbordBeds).Column("NEWBORN_BEDS");
            Map(x => x.NumberOfTuberculosisBeds).Column("TUBERCULOSIS_BEDS");
            Map(x => x.NumberOfSubstanceAbuseBeds).Column("ALCOHOLSUBSTANCE_ABUSE_BEDS");
            Map(x => x.NumberOfMentalHealthBeds).Column("MENTAL_HEALTH_BEDS");
            // Saving or updating a definition cascades to its authorization dates, but deleting
            // does not. The collection loads on first access.
            HasMany(x => x.AuthorizationDates).KeyColumn("GARRALIN_WARD_DEFINITION").Cascade.SaveUpdate().LazyLoad().AsBag();
            // NotFound.Ignore leaves WardLocation null instead of throwing when WARD_NAME matches
            // no row.
            References(x => x.WardLocation).Column("WARD_NAME").NotFound.Ignore();
        }
    }
}
