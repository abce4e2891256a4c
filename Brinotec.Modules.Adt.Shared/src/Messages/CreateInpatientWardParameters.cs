/*
 * Carries the settings for a new set of inpatient ward parameters for one ward, named by a numeric
 * WardId. The settings cover stop dates, MAR times, labels and printers.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class CreateInpatientWardParameters : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		/// <summary>
		/// No parameters Id is carried; ChangeInpatientWardParameters adds one to name an existing
		/// record.
		/// </summary>
		public long WardId { get; set; }
		public string DefaultStartDateCalculationId { get; set; }
		public string LabelForWardStaffId { get; set; }
		public string LabelForPharmacyId { get; set; }
		public int DaysUntilStopDatetime { get; set; }
		/// <summary>
		/// This is nullable, like PreExchangeEnvelopes below; the other bools and ints arrive as
		/// false and zero when not set.
		/// </summary>
		public bool? SameStopDateOnAllOrders { get; set; }
		public int TimeOfDayThatOrdersStop { get; set; }
		public int StartTimeFor24HourMar { get; set; }
		public int StopTimeForMar { get; set; }
		public int DaysNewLabelsLast { get; set; }
		public string WardLabelPrinter { get; set; }
		public string PharmacyLabelPrinter { get; set; }
		public bool LabelOnAutoDiscontinue { get; set; }
		public bool MarHeaderLabels { get; set; }
		public bool SelfMedInOrderEntry { get; set; }
		public bool? PreExchangeEnvelopes { get; set; }
		public string MarOrderSelectionDefault { get; set; }
		public bool PrintPendingOrdersOnMar { get; set; }
		public int DaysUntilStopForOneTime { get; set; }
	}
}
