/*
 * Maps InpatientWardParametersEntity to INPATIENT_WARD_PARAMETERS, with an IEN key that the
 * database generates. Four properties are many-to-one references that come back null when their
 * stored key has no matching row. The two printer columns go through NullStringType. Every other
 * scalar column uses NHibernate's default conversion for its property's declared type, so the
 * database values must fit those types directly.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    /// <summary>
    ///     The inpatient ward parameters entity map.
    /// </summary>
    public class InpatientWardParametersEntityMap : ClassMap<InpatientWardParametersEntity>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="InpatientWardParametersEntityMap" /> class.
        /// </summary>
        public InpatientWardParametersEntityMap()
        {
            Table("INPATIENT_WARD_PARAMETERS");

            // Identity key: the database fills IEN on insert and NHibernate reads it back
            // afterwards.
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            References(x => x.Ward).Column("WARD").NotFound.Ignore();
            // DefaultStartDateCalculation is a reference to another mapped entity, not a scalar.
            // Its column holds that entity's key, and a key with no matching row gives null.
            References(x => x.DefaultStartDateCalculation).Column("DEFAULT_START_DATE_CALCULATION").NotFound.Ignore();
            References(x => x.LabelForPharmacy).Column("LABEL_FOR_PHARMACY").NotFound.Ignore();
            References(x => x.LabelForWardStaff).Column("LABEL_FOR_WARD_STAFF").NotFound.Ignore();
            Map(x => x.DaysUntilStopDatetime).Column("DAYS_UNTIL_STOP_DATETIME");
            // Unlike the flag columns in GarralinAdtParametersEntityMap, this column and the
            // others below have no ZeroOneType. Their values are read straight into each
            // property's declared type.
            Map(x => x.SameStopDateOnAllOrders).Column("SAME_STOP_DATE_ON_ALL_ORDERS");
            Map(x => x.TimeOfDayThatOrdersStop).Column("TIME_OF_DAY_THAT_ORDERS_STOP");
            Map(x => x.StartTimeFor24HourMar).Column("START_TIME_FOR_24_HOUR_MAR");
            Map(x => x.StopTimeForMar).Column("STOP_TIME_FOR_MAR");
            Map(x => x.DaysNewLabelsLast).Column("DAYS_NEW_LABELS_LAST");
            // NullStringType handles only the two printer columns; the other text-like columns
            // here use the default string conversion.
            Map(x => x.WardLabelPrinter).Column("WARD_LABEL_PRINTER").CustomType<NullStringType>();
            Map(x => x.PharmacyLabelPrinter).Column("PHARMACY_LABEL_PRINTER").CustomType<NullStringType>();
            Map(x => x.LabelOnAutoDiscontinue).Column("LABEL_ON_AUTODISCONTINUE");
            Map(x => x.MarHeaderLabels).Column("MAR_HEADER_LABELS");
            Map(x => x.SelfMedInOrderEntry).Column("SELF_MED_IN_ORDER_ENTRY");
            Map(x => x.PreExchangeEnvelopes).Column("PREEXCHANGE_ENVELOPES");
            Map(x => x.MarOrderSelectionDefault).Column("MAR_ORDER_SELECTION_DEFAULT");
            Map(x => x.PrintPendingOrdersOnMar).Column("PRINT_PENDING_ORDERS_ON_MAR");
            Map(x => x.DaysUntilStopForOneTime).Column("DAYS_UNTIL_STOP_FOR_ONETIME");
        }
    }
}
