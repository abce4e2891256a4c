namespace Brinotec.Modules.PatientProfile.Reports
{
    /// <summary>
    /// The insurance lines of a patient in the age-based and private coverage reports: all the patient's alternate
    /// resources, whatever their type.
    /// </summary>
    public class AlternateResourceReport : ResourceReport
    {
        public AlternateResourceReport()
            : base(false)
        {
        }
    }
}
