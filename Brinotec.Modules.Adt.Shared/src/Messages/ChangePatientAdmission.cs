/*
 * Carries an edit to an existing admission, named by AdmissionId. It has the admission fields of
 * AdmitPatient plus a TransactionType string, and it has no transfer facility.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
	public class ChangePatientAdmission : IMessage
	{
		#region IMessage impelmentation

		public string MessageId { get; set; }

		#endregion

		public long AdmissionId { get; set; }

		public string PatientId { get; set; }

		public DateTime AdmissionDateTime { get; set; }

		/// <summary>
		/// TransactionType is a string here, while CancelMovement carries its transaction as an
		/// int.
		/// </summary>
		public string TransactionType { get; set; }

		public long FacilityMovementTypeId { get; set; }

		public string FacilityTreatingSpecialtyId { get; set; }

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
	}
}
