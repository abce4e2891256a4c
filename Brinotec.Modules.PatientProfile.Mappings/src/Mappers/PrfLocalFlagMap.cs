/*
 * Maps local flag definitions in PRF_LOCAL_FLAG to PrfLocalFlagEntity, using the same columns as
 * PrfNationalFlagMap and differing only in table and entity type.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class PrfLocalFlagMap : ClassMap<PrfLocalFlagEntity>
    {
        public PrfLocalFlagMap()
        {
            Table("PRF_LOCAL_FLAG");
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            Map(x => x.Name).Column("NAME");
            Map(x => x.Status).Column("STATUS").CustomType<ZeroOneType>();
            // A TYPE value with no matching row loads as a null Type rather than an exception.
            References(x => x.Type).Column("TYPE").NotFound.Ignore();
            Map(x => x.ReviewFrequencyDays).Column("REVIEW_FREQUENCY_DAYS");
            Map(x => x.NotificationDays).Column("NOTIFICATION_DAYS");
            Map(x => x.Description).Column("DESCRIPTION");
        }

    }
}
