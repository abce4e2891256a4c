namespace Brinotec.Common.Models
{
    /// <summary>
    /// A request to replace a user's verify code.
    /// </summary>
    public class ModifyCredentials
    {
        public string AccessCode { get; set; }

        public string OldVerifyCode { get; set; }

        public string NewVerifyCode { get; set; }

        public string FacilityId { get; set; }
    }
}
