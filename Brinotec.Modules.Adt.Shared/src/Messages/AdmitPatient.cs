/*
 * Carries the fields needed to admit one patient. These are the admission time, movement type,
 * treating specialty, ward and bed, diagnoses, providers and the UB-04 admission type and source.
 * It only holds data and makes no checks.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class AdmitPatient : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public string PatientId { get; set; }

		public DateTime AdmissionDateTime { get; set; }

		public long FacilityMovementTypeId { get; set; }

		public string FacilityTreatingSpecialtyId { get; set; }

		/// <summary>
		/// Ward and bed are numeric Ids here, while several other messages carry WardLocationId as
		/// a string.
		/// </summary>
		public long WardLocationId { get; set; }

		public long RoomBedId { get; set; }

		public string ShortDiagnosis { get; set; }

		public bool ScheduledAdmission { get; set; }

		public bool ExcludeFromDirectory { get; set; }

		public string AdmissionTypeUb04Id { get; set; }

		public string AdmissionSourceUb04Id { get; set; }

		public string ReferringProvider { get; set; }

		public string AttendingPhysicianId { get; set; }

		public string AdmittingProviderId { get; set; }

		public string ConditionId { get; set; }

		public string Diagnosis { get; set; }
		/// <summary>
		/// TransferFacilityId is a string here, while ChangeDischargeMovement carries it as a long.
		/// </summary>
		public string TransferFacilityId { get; set; }
	}
}
