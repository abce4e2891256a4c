using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// A patient offered for a new appointment: one copied from an appointment, or one whose
    /// workspace is open.
    /// </summary>
    public class CopiedAppointmentData
    {
        public PatientBanner Patient { get; set; }

        public string OtherInfo { get; set; }

        public override string ToString()
        {
            return Patient != null ? Patient.Name : string.Empty;
        }
    }
}
