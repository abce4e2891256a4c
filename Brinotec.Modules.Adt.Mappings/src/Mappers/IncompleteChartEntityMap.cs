/*
 * Maps IncompleteChartEntity to the INCOMPLETE_CHART table, keyed by a RowId that the database
 * generates. Dates go through CacheDateType, except the discharge date, which uses
 * CacheDateTimeType. Four links are many-to-one references that load as null when their key has no
 * row. The chart also owns a lazily loaded bag of provider rows, which
 * IncompleteChartProviderEntityMap maps from the child side through the same INCOMPLETE_CHART
 * column.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    /// <summary>
    ///     The incomplete chart entity map.
    /// </summary>
    public class IncompleteChartEntityMap : ClassMap<IncompleteChartEntity>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="IncompleteChartEntityMap" /> class.
        /// </summary>
        public IncompleteChartEntityMap()
        {
            Table("INCOMPLETE_CHART");

            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            // DischargeDate is the only column here mapped with CacheDateTimeType. Switching it to
            // CacheDateType like its neighbours would change how the value is converted.
            Map(x => x.DischargeDate).Column("DISCHARGE_DATE").CustomType<CacheDateTimeType>();
			Map(x => x.BeginDate).Column("BEGIN_DATE").CustomType<CacheDateType>();
            // Visit and Comments have no custom type, so they use the default conversion for their
            // declared property types.
            Map(x => x.Visit).Column("VISIT");
            Map(x => x.SurgeryDate).Column("SURGERY_DATE").CustomType<CacheDateType>();
            Map(x => x.DateChartReceived).Column("DATE_CHART_RECEIVED").CustomType<CacheDateType>();
            Map(x => x.ReadyToCodeDate).Column("READY_TO_CODE_DATE").CustomType<CacheDateType>();
            Map(x => x.DateChartCoded).Column("DATE_CHART_CODED").CustomType<CacheDateType>();
            Map(x => x.DateChartCompleted).Column("DATE_CHART_COMPLETED").CustomType<CacheDateType>();
            Map(x => x.DateBillPrepCompleted).Column("DATE_BILL_PREP_COMPLETED").CustomType<CacheDateType>();
            Map(x => x.DateBilled).Column("DATE_BILLED").CustomType<CacheDateType>();
            Map(x => x.DeletedDate).Column("DELETE_DATE").CustomType<CacheDateType>();
            Map(x => x.DateChartTagged).Column("DATE_CHART_TAGGED").CustomType<CacheDateType>();
            Map(x => x.DateInsuranceIdentified).Column("DATE_INSURANCE_IDENTIFIED").CustomType<CacheDateType>();
            Map(x => x.Comments).Column("COMMENTS");
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            References(x => x.Service).Column("SERVICE").NotFound.Ignore();
            References(x => x.ChartCodedBy).Column("CHART_CODED_BY").NotFound.Ignore();
            References(x => x.BillPrepDoneBy).Column("BILL_PREP_DONE_BY").NotFound.Ignore();
            // Providers are the provider-table rows whose INCOMPLETE_CHART equals this chart's
            // RowId. SaveUpdate saves new or changed providers in the bag along with the chart,
            // but deleting the chart does not cascade to them. LazyLoad defers the query until
            // Providers is first accessed, which needs the session still open. AsBag keeps no
            // order and allows duplicates.
            HasMany(x => x.Providers).KeyColumn("INCOMPLETE_CHART").Cascade.SaveUpdate().LazyLoad().AsBag();
        }
    }
}
