/*
 * Maps national flag definitions in PRF_NATIONAL_FLAG to PrfNationalFlagEntity, with the same
 * column layout as the local flag mapping.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class PrfNationalFlagMap : ClassMap<PrfNationalFlagEntity>
    {
        public PrfNationalFlagMap()
        {
            Table("PRF_NATIONAL_FLAG");
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            Map(x => x.Name).Column("NAME");
            // Status goes through ZeroOneType, the same custom type used for local flag and
            // assignment status, so all of them read and write the column the same way.
            Map(x => x.Status).Column("STATUS").CustomType<ZeroOneType>();
            References(x => x.Type).Column("TYPE").NotFound.Ignore();
            Map(x => x.ReviewFrequencyDays).Column("REVIEW_FREQUENCY_DAYS");
            Map(x => x.NotificationDays).Column("NOTIFICATION_DAYS");
            Map(x => x.Description).Column("DESCRIPTION");
        }

    }
}
