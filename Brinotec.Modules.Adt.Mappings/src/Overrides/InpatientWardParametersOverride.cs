/*
 * Maps the per-ward inpatient settings entity onto INPATIENT_WARD_PARAMETERS, keyed by the IEN
 * column. Override names the table and links the ward and three lookup entities as many-to-one
 * references. It maps every remaining setting as a plain column, with no custom type, so its
 * conversion follows from the property's own type.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class InpatientWardParametersOverride : IAutoMappingOverride<InpatientWardParameters>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<InpatientWardParameters> mapper)
        {
            mapper.Table("INPATIENT_WARD_PARAMETERS");

            mapper.Id(x => x.ID).Column("IEN");

            // The owning ward is a foreign key in WARD. With NotFound.Ignore, a key that matches
            // no ward row leaves Ward null on load rather than failing.
            mapper.References(x => x.Ward).Column("WARD").NotFound.Ignore();
            mapper.Map(x=>x.DaysUntilStopDatetime).Column("DAYS_UNTIL_STOP_DATETIME");
            mapper.Map(x => x.SameStopDateOnAllOrders).Column("SAME_STOP_DATE_ON_ALL_ORDERS");
            mapper.Map(x => x.TimeOfDayThatOrdersStop).Column("TIME_OF_DAY_THAT_ORDERS_STOP");
            mapper.Map(x => x.StartTimeFor24HourMar).Column("START_TIME_FOR_24_HOUR_MAR");
            mapper.Map(x => x.StopTimeForMar).Column("STOP_TIME_FOR_MAR");
            mapper.Map(x => x.DaysNewLabelsLast).Column("DAYS_NEW_LABELS_LAST");
            mapper.Map(x => x.WardLabelPrinter).Column("WARD_LABEL_PRINTER");
            mapper.Map(x => x.PharmacyLabelPrinter).Column("PHARMACY_LABEL_PRINTER");
            mapper.Map(x => x.LabelOnAutoDiscontinue).Column("LABEL_ON_AUTODISCONTINUE");
            mapper.Map(x => x.MarHeaderLabels).Column("MAR_HEADER_LABELS");
            mapper.Map(x => x.SelfMedInOrderEntry).Column("SELF_MED_IN_ORDER_ENTRY");
            mapper.Map(x => x.PreExchangeEnvelopes).Column("PREEXCHANGE_ENVELOPES");
            mapper.Map(x => x.MarOrderSelectionDefault).Column("MAR_ORDER_SELECTION_DEFAULT");
            mapper.Map(x => x.PrintPendingOrdersOnMar).Column("PRINT_PENDING_ORDERS_ON_MAR");
            mapper.Map(x => x.DaysUntilStopForOneTime).Column("DAYS_UNTIL_STOP_FOR_ONETIME");

            // These three lookups follow the same rule: a key in the column that points at no row
            // gives a null reference instead of an exception.
            mapper.References(x => x.DefaultStartDateCalculation).Column("DEFAULT_START_DATE_CALCULATION").NotFound.Ignore();
            mapper.References(x => x.LabelForPharmacy).Column("LABEL_FOR_PHARMACY").NotFound.Ignore();
            mapper.References(x => x.LabelForWardStaff).Column("LABEL_FOR_WARD_STAFF").NotFound.Ignore();
        }
    }
}
