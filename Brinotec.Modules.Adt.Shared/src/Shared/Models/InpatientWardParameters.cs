/*
 * Per-ward settings for order stop dates, Mar start and stop times, label printers and printing
 * options. It also holds reference-data choices for start-date calculation and for the ward staff
 * and pharmacy labels.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class InpatientWardParameters : Brinotec.Common.Model<long>
    {
        public Brinotec.Common.Models.Ward Ward { get; set; }

        public int DaysUntilStopDatetime { get; set; }

        /// <summary>
        /// This flag and PreExchangeEnvelopes are nullable, so they can be left unset; the plain
        /// bool settings default to false instead.
        /// </summary>
        public System.Nullable<bool> SameStopDateOnAllOrders { get; set; }

        public int TimeOfDayThatOrdersStop { get; set; }

        public int StartTimeFor24HourMar { get; set; }

        public int StopTimeForMar { get; set; }

        public int DaysNewLabelsLast { get; set; }

        public string WardLabelPrinter { get; set; }

        public string PharmacyLabelPrinter { get; set; }

        public bool LabelOnAutoDiscontinue { get; set; }

        public bool MarHeaderLabels { get; set; }

        public bool SelfMedInOrderEntry { get; set; }

        public System.Nullable<bool> PreExchangeEnvelopes { get; set; }

        public string MarOrderSelectionDefault { get; set; }

        public bool PrintPendingOrdersOnMar { get; set; }

        public int DaysUntilStopForOneTime { get; set; }

        /// <summary>
        /// These three properties hold reference-data entries with a code and name rather than
        /// plain values.
        /// </summary>
        public Brinotec.Modules.Adt.Shared.Models.InpatientDefaultStartDateCalc DefaultStartDateCalculation { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.InpatientLabelForWardStaff LabelForWardStaff { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.InpatientLabelForPharmacy LabelForPharmacy { get; set; }
    }
}
