namespace Brinotec.Common.Models
{
    /// <summary>
    /// The answer of the sensitive record check: an identifier and an optional message.
    /// </summary>
    public class SensitivePatientRecord
    {
        public string ResultIdentifier { get; set; }

        public string ResultMessage { get; set; }
    }
}
