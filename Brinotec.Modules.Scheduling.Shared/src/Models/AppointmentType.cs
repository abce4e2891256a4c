/*
 * Reference data for an appointment type: id, code, display name and an Inactive flag.
 */
using Brinotec.Common;
using System.Diagnostics.CodeAnalysis;

namespace Brinotec.Modules.Scheduling.Models
{
    public class AppointmentType : IReferenceData {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Inactive { get; set; }
    }
}
