namespace Brinotec.Common.Models
{
    /// <summary>
    /// Whether a patient has record flags.
    /// </summary>
    public class PatientFlags : Model<string>
    {
        public bool HasFlags { get; set; }
    }
}
