using System;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Services
{
    /// <summary>
    /// A resource's date range whose access blocks the availability provider tracks, with the
    /// server's version of the blocks it holds.
    /// </summary>
    public class AvailabilityData
    {
        private readonly DateTime created = DateTime.Now;

        public string ResourceId { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The schedule column the slots are placed on.
        /// </summary>
        public IResource Resource { get; set; }

        /// <summary>
        /// A tracked range stays valid for ten minutes, the provider's clean-up period.
        /// </summary>
        public bool IsValid()
        {
            return DateTime.Now - created < TimeSpan.FromMinutes(10);
        }
    }
}
