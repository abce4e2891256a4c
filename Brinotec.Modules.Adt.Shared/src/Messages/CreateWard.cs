using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    /// <summary>
    /// Carries everything needed to create one ward: its unit flags, a count for each bed type and
    /// the room beds to attach. Nothing here is checked, so any count can be negative, and an unset
    /// count stays 0. Validation is left to whoever handles the message.
    /// </summary>
    public class CreateWard : IMessage
    {
        /// <summary>
        /// The ward
        /// </summary>
        public CreateWard()
        {
            // Start with an empty list so a new message can be added to without a null check. The
            // public setter can still replace it with null, so readers should not assume it is
            // non-null.
            RoomBedList = new List<long>();
        }

        /// <summary>
        /// The message unique identifier.
        /// </summary>
        public string MessageId { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public string DivisionId { get; set; }
        /// <summary>
        /// Create with ICU\SCU Ward
        /// </summary>
        public bool IcuScuWard
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Progressive Care Unit
        /// </summary>
        public bool ProgressiveCareUnit
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Adult Beds
        /// </summary>
        public int NumberOfAdultMedicalBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Pediatric Beds
        /// </summary>
        public int NumberOfPediatricMedicalBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Obstetric Beds
        /// </summary>
        public int NumberOfObstetricBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Tuberculosis Beds
        /// </summary>
        public int NumberOfTuberculosisBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Substance Abuse Beds
        /// </summary>
        public int NumberOfSubstanceAbuseBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the number of mental health beds.
        /// </summary>
        /// <value>
        /// The number of mental health beds.
        /// </value>
        public int NumberOfMentalHealthBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with ICU_SCU Beds
        /// </summary>
        public int NumberOfIcuScuBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with PCU Beds
        /// </summary>
        public int NumberOfPcuBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Adult Surgical Medical Beds
        /// </summary>
        public int NumberOfAdultSurgicalBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Pediatric Surgical Medical Beds
        /// </summary>
        public int NumberOfPediatricSurgicalBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Newborn Surgical Medical Beds
        /// </summary>
        public int NumberOfNewbordBeds
        {
            get;
            set;
        }
        /// <summary>
        /// Create with NServe
        /// </summary>
        public string NServId
        {
            // Both ids stay null until set, because the constructor only initialises RoomBedList.
            get;
            set;
        }
        /// <summary>
        /// Create with SeriouslyIll
        /// </summary>
        public string SeriouslyIllId
        {
            get;
            set;
        }
        /// <summary>
        /// Create with Printed Order
        /// </summary>
        public double PrintOrder
        {
            // This is a double, so a ward can sit between two others without renumbering, for
            // example 2.5 between 2 and 3.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the room bed list.
        /// </summary>
        /// <value>
        /// The room bed list.
        /// </value>
        public IList<long> RoomBedList { get; set; }

    }
}
