/*
 * A command message that creates a clinic. It carries the clinic's names, the ids of its stop
 * code, division, institution and display increments per hour, and its booking limits: appointment
 * length, overbooks per day, future booking days and consecutive no-shows.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Creating a Clinic")]
    public class CreateClinic
        : IMessage
    {
        public string MessageId { get; set; }

        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public string StopCodeId { get; set; }

        public string DivisionId { get; set; }

        public string InstitutionId { get; set; }

        public string DisplayIncrementsPerHourId { get; set; }

        public bool ClinicMeetsAtThisFacility { get; set; }

        public bool NonCountClinic { get; set; }

        public int LengthOfAppointment { get; set; }

        public int MaxOverbooksPerDay { get; set; }

        /// <summary>
        /// The only nullable limit here, so a sender can leave it empty while the other limits
        /// always carry a number.
        /// </summary>
        public int? MaxDaysForFutureBooking { get; set; }

        public int AllowableConsecutiveNoShows { get; set; }
    }
}
