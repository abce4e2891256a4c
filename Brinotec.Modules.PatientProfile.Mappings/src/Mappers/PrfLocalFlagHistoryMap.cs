/*
 * Maps edit history for local flags in PRF_LOCAL_FLAG_HISTORY, recording which flag changed, when,
 * by whom and why.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class PrfLocalFlagHistoryMap : ClassMap<PrfLocalFlagHistoryEntity>
    {
        public PrfLocalFlagHistoryMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();

            Map(x => x.Number).Column("NUMBER");
            // A missing flag or user row leaves FlagName or EnterededEditedBy null instead of
            // failing the load.
            References(x => x.FlagName).Column("FLAG_NAME").NotFound.Ignore();
            Map(x => x.FlagEditDateTime).Column("FLAG_EDIT_DATETIME").CustomType<CacheDateTimeType>();
            References(x => x.EnterededEditedBy).Column("ENTEREDEDITED_BY").NotFound.Ignore();
            Map(x => x.EditReason).Column("EDIT_REASON");

            Table("PRF_LOCAL_FLAG_HISTORY");
        }


    }
}
