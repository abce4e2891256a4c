/*
 * One day-surgery episode keyed by a string ID. It records the date, procedure, diagnosis, ward,
 * bed, specialty, provider, release and observation times, length-of-stay counts, outcome flags, a
 * Medicaid number and comments.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using System;
    using Brinotec.Common;
    using Brinotec.Common.Models;

    public class DaySurgeryDatetime : Model<string>
    {

        #region Properties
        /// <summary>
        /// Refers to a day surgery by a string, not by a DaySurgery object.
        /// </summary>
        public string DaySurgery { get; set; }
        public DateTime DaySurgeryDate { get; set; }
        public string Procedure { get; set; }
        public string Diagnosis { get; set; }
        public Ward WardLocation { get; set; }
        public RoomBed RoomBed { get; set; }
        public FacilityTreatingSpecialty Specialty { get; set; }
        public Person Provider { get; set; }
        public string InterviewComments { get; set; }
        public DateTime ReleaseDatetime { get; set; }
        public int Los { get; set; }
        public DateTime DatetimeToObservation { get; set; }
        public int ExtendedStayLos { get; set; }
        /// <summary>
        /// PatientAdmitted, SurgeryCancelled and NoShow are independent flags; nothing here makes
        /// them exclusive.
        /// </summary>
        public bool PatientAdmitted { get; set; }
        public bool SurgeryCancelled { get; set; }
        public bool NoShow { get; set; }
        public string MedicaidNumber { get; set; }
        public bool Unescorted { get; set; }
        public string PostOpComments { get; set; }
        #endregion Properties

    }
}
