/*
 * Carries edits to one incomplete chart: who coded it and who did bill prep, comments, and a set
 * of tracking dates. The chart is named by a string Id here, while the deficiency messages carry
 * that Id as a long.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ChangePatientIncompleteChart : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string IncompleteChartId { get; set; }

		public string ChartCodedById { get; set; }

		public string BillPrepDoneById { get; set; }

		public string Comments { get; set; }
		
		/// <summary>
		/// Every date is nullable, so a message can carry any subset of them.
		/// DateInsuranceIdentified is a date here but a bool flag in the ADT parameter messages.
		/// </summary>
		public DateTime? SurgeryDate { get; set; }
		
		public DateTime? DateChartReceived { get; set; }
		
		public DateTime? ReadyToCodeDate { get; set; }
		
		public DateTime? DateChartCoded { get; set; }
		
		public DateTime? DateChartCompleted { get; set; }
		
		public DateTime? DateBillPrepCompleted { get; set; }
		
		public DateTime? DateBilled { get; set; }
		
		public DateTime? DeleteDate { get; set; }

		public DateTime? DateChartTagged { get; set; }

		public DateTime? DateInsuranceIdentified { get; set; }
	}
}
