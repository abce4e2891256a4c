/*
 * Maps TransferFacility onto the TRANSFER_FACILITY table, with its name, inactivation date and a
 * link to a location entity.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class TransferFacilityOverride : IAutoMappingOverride<TransferFacility>
    {
        public void Override(AutoMapping<TransferFacility> mapper)
        {
            mapper.Table("TRANSFER_FACILITY");
            mapper.Id(x => x.ID).Column("ROWID");
            mapper.Map(x => x.Name).Column("NAME");
            // The inactivation date is read and written through the custom CacheDateType.
            mapper.Map(x => x.InactivationDate).Column("INACTIVATION_DATE").CustomType<CacheDateType>();
            // FACILITY_LINK is a foreign key. If no matching location row exists, Location is left
            // null instead of raising an error.
            mapper.References(x => x.Location).Column("FACILITY_LINK").NotFound.Ignore();
        }
    }
}
