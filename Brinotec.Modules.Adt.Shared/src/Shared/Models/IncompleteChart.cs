/*
 * Tracks one chart's progress from discharge through coding and billing. It holds the date of each
 * step, the durations as display strings, and a list of per-provider deficiency entries. The
 * counts and delinquency flags are recomputed from that list on every read, using each entry's
 * IsChartActive and IsChartComplete. They are compared against DateTime.Today, so their values can
 * change when the clock passes midnight even if nothing on the chart is edited.
 */
using Brinotec.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class IncompleteChart : Brinotec.Common.Model<long>
    {
        /// <summary>
        /// Backing list for Providers. It starts empty, so the derived counts and flags return 0 or
        /// false before any providers are assigned.
        /// </summary>
        private System.Collections.Generic.IList<Brinotec.Modules.Adt.Shared.Models.IncompleteChartProvider> providers;
        public IncompleteChart()
        {
            this.providers = new System.Collections.Generic.List<Brinotec.Modules.Adt.Shared.Models.IncompleteChartProvider>();
        }
        public bool IsChartIncomplete { get; set; }

        public Brinotec.Common.Models.Patient Patient { get; set; }

        public string HRN { get; set; }

        public System.DateTime DischargeDate { get; set; }

        public System.DateTime BeginDate { get; set; }

        public long Visit { get; set; }

        public long Location { get; set; }

        public string InsuranceCoverage { get; set; }

        public string TypeOfVisit { get; set; }

        public string LinkToOriginalEvent { get; set; }

        public string DischargeWard { get; set; }

        public Brinotec.Common.Models.FacilityTreatingSpecialty Service { get; set; }

        public System.Nullable<System.DateTime> SurgeryDate { get; set; }

        public System.Nullable<System.DateTime> DateChartReceived { get; set; }

        public string ChartPickupTime { get; set; }

        public System.Nullable<System.DateTime> ReadyToCodeDate { get; set; }

        public string PrepareToCodeDate { get; set; }

        public System.Nullable<System.DateTime> DateChartCoded { get; set; }

        public string CodingTime { get; set; }

        public System.Nullable<System.DateTime> DateChartCompleted { get; set; }

        public string ChartProcessingTime { get; set; }

        public System.Nullable<System.DateTime> DateBillPrepCompleted { get; set; }

        public string TimeInBillPrep { get; set; }

        public System.Nullable<System.DateTime> DateBilled { get; set; }

        public string BillPrepToBilledTime { get; set; }

        public string TotalTimeToBill { get; set; }

        public System.Nullable<System.DateTime> DeleteDate { get; set; }

        public string Comments { get; set; }

        public System.Nullable<System.DateTime> DateChartTagged { get; set; }

        public string TimeToTag { get; set; }

        public System.Nullable<System.DateTime> DateInsuranceIdentified { get; set; }

        public string TimeToIdentifyInsurance { get; set; }

        public Brinotec.Common.Models.Person ChartCodedBy { get; set; }

        public Brinotec.Common.Models.Person BillPrepDoneBy { get; set; }

        /// <summary>
        /// Whole days elapsed since BeginDate. The end point is DateChartCompleted once it is set,
        /// and today's midnight otherwise. TimeSpan.Days truncates, so a chart begun 3.75 days
        /// before today's midnight reads 3. If BeginDate is later than the end point, the result is
        /// negative.
        /// </summary>
        public int NumberOfDays
        {
            get
            {
                if (!this.DateChartCompleted.HasValue)
                {
                    return DateTime.Today.Subtract(this.BeginDate).Days;
                }
                return this.DateChartCompleted.Value.Subtract(this.BeginDate).Days;
            }
        }

        /// <summary>
        /// The getter returns a new list on every read, so adding to or removing from the returned
        /// list leaves the chart unchanged; assign a whole list through the setter instead. The
        /// setter keeps the given list itself. A null value makes later reads of this property and
        /// of the counting properties throw.
        /// </summary>
        public List<IncompleteChartProvider> Providers
        {
            get
            {
                return this.providers.ToList();
            }
            set
            {
                this.providers = value;
            }
        }

        public int ActiveDeficiencies
        {
            get
            {
                return this.providers.Count(x => x.IsChartActive);
            }
        }

        public int Progress
        {
            get
            {
                return this.providers.Count(x => x.IsChartComplete);
            }
        }

        /// <summary>
        /// True when some active, unresolved entry has a DateDelinquent earlier than today's
        /// midnight. An entry due exactly today does not count yet.
        /// </summary>
        public bool IsChartDelinquent
        {
            get
            {
                return this.providers.Any(x => x.DateDelinquent < DateTime.Today && !x.IsChartComplete && x.IsChartActive);
            }
        }

        public bool DaysToDelinquentGreaterThanZero
        {
            get
            {
                return this.DaysToDelinquent > 0;
            }
        }

        /// <summary>
        /// Days until the first qualifying entry in list order, which is not necessarily the
        /// nearest one. An entry qualifies if it is active, unresolved and has a DateDelinquent
        /// after today. Returns 0 when none qualifies. An entry due two days after today at 10:00
        /// gives 2.416 days, which truncates to 2.
        /// </summary>
        public int DaysToDelinquent
        {
            get
            {
                IncompleteChartProvider incompleteChartProvider = this.providers.FirstOrDefault(x => x.DateDelinquent > DateTime.Today && !x.IsChartComplete && x.IsChartActive);
                if (incompleteChartProvider != null)
                {
                    return incompleteChartProvider.DateDelinquent.Subtract(DateTime.Today).Days;
                }
                return 0;
            }
        }
    }
}
