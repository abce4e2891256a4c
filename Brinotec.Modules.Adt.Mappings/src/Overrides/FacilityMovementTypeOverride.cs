/*
 * Maps FacilityMovementType as a read-only entity, naming each column, converting its two flag
 * columns through ZeroOneType, and linking two lookups plus a lazily loaded CanOnlyFollowMovements
 * collection keyed on FACILITY_MOVEMENT_TYPE.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class FacilityMovementTypeOverride : IAutoMappingOverride<FacilityMovementType>
    {
        public void Override(AutoMapping<FacilityMovementType> mapper)
        {
            // ReadOnly marks the class immutable, so NHibernate does not write changes to these
            // rows on flush; edits made in code are not saved.
            mapper.ReadOnly();
            mapper.Table("FACILITY_MOVEMENT_TYPE");
            mapper.Id(x => x.ID).Column("RowId");
            mapper.Map(x => x.Number).Column("NUMBER");
            mapper.Map(x => x.Name).Column("NAME");
            mapper.References(x => x.TransactionType).Column("TRANSACTION_TYPE").NotFound.Ignore();
            mapper.References(x => x.MovementType).Column("MOVEMENT_TYPE").NotFound.Ignore();
            mapper.Map(x => x.Active).Column("ACTIVE").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.AskSpecialtyAtMovement).Column("ASK_SPECIALTY_AT_MOVEMENT").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.PrintName).Column("PRINT_NAME");
            mapper.Map(x => x.GarralinCode).Column("GARRALIN_CODE");
            mapper.Map(x => x.MfiCode).Column("MFI_CODE");
            // The collection is filled through the camelCase backing field and loaded only when
            // first accessed.
            mapper.HasMany(x => x.CanOnlyFollowMovements).KeyColumn("FACILITY_MOVEMENT_TYPE").Access.CamelCaseField().LazyLoad();
        }
    }
}
