/*
 * Request to change a clinic's whole scheduling configuration in one message: ids for the display
 * increments and service category, plus the numeric limits and flags beside them.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing the Scheduling Configuration of a Clinic")]
    public class ChangeClinicSchedulingConfig
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public string DisplayIncrementsPerHourId { get; set; }

        public string ClinicServiceCategoryId { get; set; }

        public int LengthOfAppointment { get; set; }

        public int HourClinicDisplayBegins { get; set; }

        public int MaxOverbooksPerDay { get; set; }

        public int AllowableConsecutiveNoShows { get; set; }

        /// <summary>
        /// This field and the four bool? flags below can carry null as well as a value. The plain
        /// int and bool fields always carry a value, which is zero or false when left unset.
        /// </summary>
        public int? MaxDaysForFutureBooking { get; set; }

        public bool? VariableAppointmentLength { get; set; }

        public bool? AskForCheckInCheckOutTime { get; set; }

        public bool? ScheduleOnHolidays { get; set; }

        public bool? RequiredXrayFilms { get; set; }

        public bool CollateralVisits { get; set; }

        public bool CreateVisitAtCheckin { get; set; }

        public bool VisitProviderRequired { get; set; }

        public int WaitingPeriodForNoShows { get; set; }
    }
}
