/*
 * Carries the values for a new set of ADT parameters: general settings, bulletin switches,
 * tracking flags and three optional time lengths. It has no record Id and only holds data.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class CreateGarralinAdtParameters : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		/// <summary>
		/// A long here, while ChangeGarralinAdtParameters carries DivisionId as a string.
		/// </summary>
		public long DivisionId { get; set; }
		/// <summary>
		/// These bools and ints are not nullable, so any field the sender leaves unset arrives as
		/// false or zero.
		/// </summary>
		public bool RequestChartAtAdmission { get; set; }
		public string AdmissionRequestClinicId { get; set; }
		public bool UseLocatorCards { get; set; }
		public long ClinicalRecordBriefFormatId { get; set; }
		public string FinalASheetDefaultId { get; set; }
		public bool CreateIncompleteChartAtDischarge { get; set; }
		public int DaysToDelinquency { get; set; }
		public bool BillPrepTracked { get; set; }
		public int CensusLockoutDays { get; set; }
		public int MinimumAgeForAdultPatients { get; set; }
		public string DaySurgeryHospitalLocationId { get; set; }

		/// <summary>
		/// There are eleven bulletin switches, each set on its own.
		/// </summary>
		public bool TransferInBulletin { get; set; }
		public bool AdmitAfterDischargeBulletin { get; set; }
		public bool ReadmissionBulletin { get; set; }
		public bool ReadmitWithin24HoursBulletin { get; set; }
		public bool Admission24HoursBulletin { get; set; }
		public bool AdmissionDeletedBulletin { get; set; }
		public bool IcuTransferBulletin { get; set; }
		public bool ReturnToIcuBulletin { get; set; }
		public bool TransferOutBulletin { get; set; }
		public bool AmaDischargeBulletin { get; set; }
		public bool InpatientDeathBulletin { get; set; }

		/// <summary>
		/// DateInsuranceIdentified is a bool flag in this group, even though its name reads like a
		/// date.
		/// </summary>
		public bool DaySurgeryPatientsInIce { get; set; }
		public bool DateChartRecievedInIce { get; set; }
		public bool DateChartTaggedUsedInIce { get; set; }
		public bool DateInsuranceIdentified { get; set; }
		public bool ReadyToCodeDateInIce { get; set; }
		public bool DateChartCodedUsedInIce { get; set; }
		public bool DateBillPrepUsedInIce { get; set; }
		public bool DateBilledUsedInIce { get; set; }

		/// <summary>
		/// These three are the only nullable values, so a sender can give no time length at all
		/// rather than zero.
		/// </summary>
		public int? TimeLengthOfReadmission { get; set; }
		public int? TimeLengthForAdmitDs { get; set; }
		public int? TimeLengthForReturnToIcu { get; set; }
	}
}
