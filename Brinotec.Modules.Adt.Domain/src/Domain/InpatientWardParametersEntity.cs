/*
 * Stores one set of inpatient order, label and MAR settings for a ward. SetupParameters copies
 * every argument straight into its matching property, with no range checks and no merging with
 * earlier values.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;
namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class InpatientWardParametersEntity : AggregateRoot<long>
    {
        public virtual Ward Ward { get; set; }
        public virtual InpatientDefaultStartDateCalc DefaultStartDateCalculation { get; set; }
        public virtual InpatientLabelForWardStaff LabelForWardStaff { get; set; }
        public virtual InpatientLabelForPharmacy LabelForPharmacy { get; set; }
        /// <summary>
        /// The int settings take whatever value is passed, including zero or negative numbers.
        /// Nothing here enforces a range.
        /// </summary>
        public virtual int DaysUntilStopDatetime { get; set; }
        public virtual int TimeOfDayThatOrdersStop { get; set; }
        public virtual int StartTimeFor24HourMar { get; set; }
        public virtual int StopTimeForMar { get; set; }
        public virtual int DaysNewLabelsLast { get; set; }
        public virtual int DaysUntilStopForOneTime { get; set; }
        public virtual string WardLabelPrinter { get; set; }
        public virtual string PharmacyLabelPrinter { get; set; }
        public virtual string MarOrderSelectionDefault { get; set; }
        /// <summary>
        /// The nullable flags keep three states, so null stays distinct from false. The other
        /// booleans can only be true or false.
        /// </summary>
        public virtual bool? SameStopDateOnAllOrders { get; set; }
        public virtual bool? PreExchangeEnvelopes { get; set; }
        public virtual bool LabelOnAutoDiscontinue { get; set; }
        public virtual bool MarHeaderLabels { get; set; }
        public virtual bool SelfMedInOrderEntry { get; set; }
        public virtual bool PrintPendingOrdersOnMar { get; set; }

        /// <summary>
        /// The argument order differs from the property order; for example, ward is fourth and
        /// sameStopDateOnAllOrders sixth, so positional callers must follow this signature. Every
        /// property is replaced, nulls included, so a partial update needs the current values
        /// passed back in.
        /// </summary>
        public virtual void SetupParameters(InpatientDefaultStartDateCalc defaultStartDateCalc, InpatientLabelForWardStaff labelForWardStaff, 
            InpatientLabelForPharmacy labelForPharmacy, Ward ward, int daysUntilStopDate, bool? sameStopDateOnAllOrders, int timeOfDayThatOrdersStop, 
            int startTimeFor24HourMar, int stopTimeForMar, int daysNewLabelsLast, string wardLabelPrinter, 
            string pharmacyLabelPrinter, bool labelOnAutoDiscontinue, bool marHeaderLabels, bool selfMedInOrderEntry, bool? preExchangeEnvelopes, 
            string marOrderSelectionDefault, bool printPendingOrdersOnMar, int daysUntilStopForOneTime)
        {
            Ward = ward;
            DefaultStartDateCalculation = defaultStartDateCalc;
            LabelForWardStaff = labelForWardStaff;
            LabelForPharmacy = labelForPharmacy;
            // daysUntilStopDate feeds DaysUntilStopDatetime, while daysUntilStopForOneTime, the
            // last argument, feeds a separate property.
            DaysUntilStopDatetime = daysUntilStopDate;
            TimeOfDayThatOrdersStop = timeOfDayThatOrdersStop;
            StartTimeFor24HourMar = startTimeFor24HourMar;
            StopTimeForMar = stopTimeForMar;
            DaysNewLabelsLast = daysNewLabelsLast;
            DaysUntilStopForOneTime = daysUntilStopForOneTime;
            WardLabelPrinter = wardLabelPrinter;
            PharmacyLabelPrinter = pharmacyLabelPrinter;
            MarOrderSelectionDefault = marOrderSelectionDefault;
            SameStopDateOnAllOrders = sameStopDateOnAllOrders;
            PreExchangeEnvelopes = preExchangeEnvelopes;
            LabelOnAutoDiscontinue = labelOnAutoDiscontinue;
            MarHeaderLabels = marHeaderLabels;
            SelfMedInOrderEntry = selfMedInOrderEntry;
            PrintPendingOrdersOnMar = printPendingOrdersOnMar;
        }
    }
}
