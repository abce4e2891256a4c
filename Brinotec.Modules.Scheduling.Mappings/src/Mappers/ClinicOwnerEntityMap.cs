/*
 * Maps owner rows of clinic setup parameters to ClinicOwnerEntity, keyed by a generator fed the
 * IEN column and the ClinicParameter property. Both references become null, rather than failing
 * the load, when their rows are missing.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class ClinicOwnerEntityMap : ClassMap<ClinicOwnerEntity>
    {
        public ClinicOwnerEntityMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<Brinotec.Infrastructure.NHIbernateExtensions.CompositeIncrementGenerator>(m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "ClinicParameter"));            
            References(x => x.ClinicParameter).Column("CLINIC_SETUP_PARAMETERS").NotFound.Ignore();
            References(x => x.Owner).Column("OWNER").NotFound.Ignore();
            Table("OWNER_9009017_2C9009017_22");
        }
    }
}
