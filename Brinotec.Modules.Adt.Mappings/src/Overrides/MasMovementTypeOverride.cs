/*
 * Maps the movement type lookup onto MAS_MOVEMENT_TYPE, keyed by ROWID. Override maps the scalar
 * columns and routes five properties through the ZeroOneType custom type. It links three lookups
 * as many-to-one references that load as null when their key is unmatched, and adds a lazily
 * loaded collection of the movements this type may follow.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class MasMovementTypeOverride:IAutoMappingOverride<MasMovementType>    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<MasMovementType> mapper)
        {
            mapper.Table("MAS_MOVEMENT_TYPE");

            mapper.Id(x => x.ID).Column("ROWID");
            mapper.Map(x => x.EntryNumber).Column("ENTRY_NUMBER");
            mapper.Map(x => x.Name).Column("NAME");
            mapper.References(x => x.TransactionType).Column("TRANSACTION_TYPE").NotFound.Ignore();
            mapper.Map(x => x.AskSpecialtyAtMovement).Column("ASK_SPECIALTY_AT_MOVEMENT").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.AskFacilityOnMovement).Column("ASK_FACILITY_ON_MOVEMENT").CustomType(typeof(ZeroOneType));
            mapper.References(x => x.ModuleGeneratedOrSelectable).Column("MODULE_GENERATEDSELECTABLE").NotFound.Ignore();
            mapper.References(x => x.PtfDischargeCode).Column("PTF_DISCHARGE_CODE").NotFound.Ignore();
            mapper.Map(x => x.Description).Column("DESCRIPTION");
            mapper.Map(x => x.AbsenceMovement).Column("ABSENCE_MOVEMENT").CustomType(typeof(ZeroOneType)); 
            mapper.Map(x => x.CanMovementFollowAdmission).Column("CAN_MOVEMENT_FOLLOW_ADMISSION").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.AsihMovement).Column("ASIH_MOVEMENT").CustomType(typeof(ZeroOneType));  
            // The one-to-many collection uses MAS_MOVEMENT_TYPE as the foreign key column on the
            // child rows and is fetched only on first access. NHibernate reads and writes it
            // through the camel-case backing field instead of the property.
            mapper.HasMany(x => x.CanOnlyFollowMovements).KeyColumn("MAS_MOVEMENT_TYPE").LazyLoad().Access.CamelCaseField();
        }
    }
}
