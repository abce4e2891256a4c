using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The booking rules of a clinic (a hospital location) that the schedule needs.
    /// </summary>
    public class ClinicParameters : Model<string>
    {
        private IList<ClinicProvider> providers = new List<ClinicProvider>();

        public ClinicStop StopCode { get; set; }

        public int LengthOfAppointment { get; set; }

        public int HourClinicDisplayBegins { get; set; }

        public DisplayIncrementsPerHour DisplayIncrementsPerHour { get; set; }

        public int MaxOverbooksPerDay { get; set; }

        public int AllowableConsecutiveNoShows { get; set; }

        public int? MaxDaysForFutureBooking { get; set; }

        public bool? VariableAppointmentLength { get; set; }

        public bool? ScheduleOnHolidays { get; set; }

        /// <summary>
        /// A copy of the providers (as ClinicConfigurationParameters.Providers): change them by
        /// assigning a whole list.
        /// </summary>
        public List<ClinicProvider> Providers
        {
            get { return providers.ToList(); }
            set { providers = value; }
        }

        public DateTime? InactivateDate { get; set; }

        public DateTime? ReactivateDate { get; set; }

        /// <summary>
        /// Active until the inactivate date, and again from a later reactivate date.
        /// </summary>
        public bool Active
        {
            get
            {
                var today = DateTime.Today;
                if (!InactivateDate.HasValue || InactivateDate.Value > today)
                {
                    return true;
                }

                return ReactivateDate.HasValue && ReactivateDate.Value >= InactivateDate.Value && ReactivateDate.Value <= today;
            }
        }

        public int WaitingPeriodForNoShows { get; set; }

        public bool MultipleClinicCodesUsed { get; set; }

        public bool VisitProviderRequired { get; set; }
    }
}
