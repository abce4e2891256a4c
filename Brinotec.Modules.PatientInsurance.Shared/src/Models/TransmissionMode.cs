namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// How an eligibility inquiry is sent (the dormant X12 exchange).
    /// </summary>
    public class TransmissionMode
    {

    }
}
