namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// Where an eligibility inquiry stands (the dormant X12 exchange).
    /// </summary>
    public class TransmissionStatus
    {

    }
}
