namespace Brinotec.Common.Models
{
    /// <summary>
    /// The electronic signature a user enters to confirm an action.
    /// </summary>
    public class VerifyESignature
    {
        public string ESignatures { get; set; }
    }
}
