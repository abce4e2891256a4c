using System;

namespace Brinotec.Modules.Scheduling.Services
{
    /// <summary>
    /// A clinic's date range whose appointments the appointment provider tracks.
    /// </summary>
    public class AppointmentData
    {
        private readonly DateTime created = DateTime.Now;

        public string Clinic { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        /// <summary>
        /// A tracked range stays valid for ten minutes, the provider's clean-up period.
        /// </summary>
        public bool IsValid()
        {
            return DateTime.Now - created < TimeSpan.FromMinutes(10);
        }
    }
}
