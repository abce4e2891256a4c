/*
 * Full record of one patient movement, broader than InpatientMovement. It covers the patient,
 * transaction and movement types, placement, responsible providers, admission details, lodging,
 * facility directory fields, day counts and links to related movements. It holds data only;
 * nothing is derived here. Some values appear in two forms, such as the facility directory
 * exclusion, which is stored both as a nullable bool and as a string.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class PatientMovement : Brinotec.Common.Model<string>
    {
        public System.DateTime Datetime { get; set; }

        public Brinotec.Common.Models.Patient Patient { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.MasMovementTransactionType Transaction { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.FacilityMovementType TypeOfMovement { get; set; }

        /// <summary>
        /// Kept beside TypeOfMovement; the two are separate types, and both can be set on one
        /// movement.
        /// </summary>
        public Brinotec.Modules.Adt.Shared.Models.MasMovementType MasMovementType { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.TransferFacility TransferFacility { get; set; }

        public Brinotec.Common.Models.Ward WardLocation { get; set; }

        /// <summary>
        /// Holds the bed as an object, where InpatientMovement keeps only a long key and a name.
        /// </summary>
        public Brinotec.Modules.Adt.Shared.Models.RoomBed RoomBed { get; set; }

        public Brinotec.Common.Models.Person PrimaryCarePhysician { get; set; }

        public Brinotec.Common.Models.FacilityTreatingSpecialty FacilityTreatingSpecialty { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.VaAdmittingRegulation AdmittingRegulation { get; set; }

        public Brinotec.Common.Models.Person AttendingPhysician { get; set; }

        public string VisitFileEntry { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.LodgingReason ReasonForLodging { get; set; }

        public string LodgingComments { get; set; }

        public Brinotec.Common.Models.Person FacilityDirectoryUser { get; set; }

        public Brinotec.Common.Models.Person EnteredBy { get; set; }

        public Brinotec.Common.Models.Person LastEditedBy { get; set; }

        public Brinotec.Common.Models.Person AdmittingProvider { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.AdmissionSource AdmissionSource { get; set; }

        /// <summary>
        /// The nullable flags in this block distinguish an unanswered question (null) from an
        /// explicit no.
        /// </summary>
        public System.Nullable<bool> AdmittedForScCondition { get; set; }

        public System.Nullable<bool> ScheduledAdmission { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.PtfPurgeStatus PtfPurgeStatus { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.PatientMovementDisposition Disposition { get; set; }

        public System.Nullable<bool> FacilityDirectoryExclusion { get; set; }

        public System.Nullable<bool> OdsAtAdmission { get; set; }

        public System.Nullable<bool> NonVaFacility { get; set; }

        public System.Nullable<bool> AtVaExpense { get; set; }

        public System.Nullable<bool> DisplacedForOdsPatient { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.PatientMovementAdmissionType AdmissionType { get; set; }

        public string Diagnosis { get; set; }

        public System.Nullable<System.DateTime> AbsenceReturnDate { get; set; }

        /// <summary>
        /// AsihSequence and DmmsEpisodeNumber are plain ints, so 0 is their unset value.
        /// </summary>
        public int AsihSequence { get; set; }

        public int DmmsEpisodeNumber { get; set; }

        public string ExcludeFromFacilityDirector { get; set; }

        public System.Nullable<System.DateTime> FacilityDirectoryTimeStamp { get; set; }

        /// <summary>
        /// PtfMovementNumber is nullable, while NextPtfMovement is a plain int that defaults to 0.
        /// </summary>
        public System.Nullable<int> PtfMovementNumber { get; set; }

        public int NextPtfMovement { get; set; }

        public System.Nullable<System.DateTime> IrtBackgroundJobRun { get; set; }

        public System.Nullable<System.DateTime> EnteredOn { get; set; }

        public System.Nullable<System.DateTime> LastEditedOn { get; set; }

        public string WardAtDischarge { get; set; }

        /// <summary>
        /// These nullable day counts stay null until set, while EstimatedLengthOfStay below is a
        /// plain int that reads 0 when unset.
        /// </summary>
        public System.Nullable<int> LengthOfStay { get; set; }

        public System.Nullable<int> PassDays { get; set; }

        public System.Nullable<int> DaysAbsent { get; set; }

        public System.Nullable<int> AsihDays { get; set; }

        public System.Nullable<System.DateTime> OriginalAdmissionDate { get; set; }

        public double VaCostToTravel { get; set; }

        public string ReferringProvider { get; set; }

        public int EstimatedLengthOfStay { get; set; }

        /// <summary>
        /// Links to other movements, held as long keys. Only DischargeOrCheckoutMovement is
        /// nullable, so an absent discharge is null, while the other links read 0 when unset.
        /// </summary>
        public long AdmissionOrCheckinMovement { get; set; }

        public System.Nullable<long> DischargeOrCheckoutMovement { get; set; }

        public long AsihAdmission { get; set; }

        public long AsihTransfer { get; set; }

        public long RelatedPhysicalMovement { get; set; }
    }
}
