/*
 * A command message that sets a clinic's general parameters in one go. These are its names and
 * telephone, its activity and access flags, its inactivate and reactivate dates, and the ids of
 * the division, institution, principal clinic, service, stop codes and treating specialty it
 * belongs to.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing the General Parameters of a Clinic")]
    public class ConfigureGeneralClinicParameters
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public string Telephone { get; set; }

        public bool MultipleClinicCodesUsed { get; set; }

        /// <summary>
        /// Nullable, as are the two dates below, so a sender can leave them empty; the plain bool
        /// fields always carry true or false.
        /// </summary>
        public bool? ProhibitAccessToClinic { get; set; }

        public string PhysicalLocation { get; set; }

        public bool NonCountClinic { get; set; }

        public bool IncludeOnFileRoomLists { get; set; }

        public bool ClinicMeetsAtThisFacility { get; set; }

        public DateTime? InactivateDate { get; set; }

        public DateTime? ReactivateDate { get; set; }

        public string CreditStopCodeId { get; set; }

        public string DivisionId { get; set; }

        public string InstitutionId { get; set; }

        public string PrincipalClinicId { get; set; }

        public string ServiceId { get; set; }

        public string StopCodeId { get; set; }

        public string TreatingSpecialtyId { get; set; }
    }
}
