namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// What the client asks when an insurer is chosen for a patient: which view edits it.
    /// </summary>
    public class InsurerSelectionParameters
    {
        public string PatientId { get; set; }

        public string InsurerId { get; set; }

        public string InsurerTypeCode { get; set; }

        public string ScreenDisplayCode { get; set; }

        public string InsurerName { get; set; }
    }
}
