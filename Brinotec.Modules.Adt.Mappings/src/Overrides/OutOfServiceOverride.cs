/*
 * Maps OutOfService records, keyed by IEN, from table OUTOFSERVICE_DATE_42C42_08. The date columns
 * are read and written through CacheDateType and the four flag columns through ZeroOneType, so the
 * entity works with those types' values rather than the raw column contents. Reason is a
 * many-to-one reference. NumberOfBedsOos has no custom type and uses NHibernate's default handling
 * for its property type.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class OutOfServiceOverride : IAutoMappingOverride<OutOfService>
    {
        public void Override(AutoMapping<OutOfService> mapper)
        {
            mapper.Id(x => x.ID).Column("IEN");
            mapper.Map(x => x.OutOfServiceDate).Column("OUTOFSERVICE_DATES").CustomType(typeof(CacheDateType));
            // As for OutOfServiceDate, a REASON value with no matching row gives a null Reason
            // instead of a load error.
            mapper.References(x => x.Reason).Column("REASON").NotFound.Ignore();
            mapper.Map(x => x.Comment).Column("COMMENT");
            mapper.Map(x => x.ReturnToServiceDate).Column("RETURN_TO_SERVICE_DATE").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.OosDisplayEndDate).Column("OOS_DISPLAY_END_DATE").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.IsEntireWardOutOfService).Column("IS_ENTIRE_WARD_OUT_OF_SERVICE").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.DisplayOosOnGl).Column("DISPLAY_OOS_ON_GL").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.ShowOnBedStatusReport).Column("SHOW_ON_BED_STATUS_REPORT").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.IncludeStatsOnBedStatus).Column("INCLUDE_STATS_ON_BED_STATUS").CustomType(typeof(ZeroOneType));
            mapper.Map(x => x.BedStatusDisplayEndDate).Column("BED_STATUS_DISPLAY_END_DATE\t").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.NumberOfBedsOos).Column("NUMBER_BEDS_OOS");

            // The table name is set last here, but FluentNHibernate applies it to the whole class
            // mapping, so its position among these calls does not matter.
            mapper.Table("OUTOFSERVICE_DATE_42C42_08");
        }
    }
}
