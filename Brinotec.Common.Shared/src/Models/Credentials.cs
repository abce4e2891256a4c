namespace Brinotec.Common.Models
{
    /// <summary>
    /// The access and verify codes a user signs in with, and the facility chosen.
    /// </summary>
    public class Credentials
    {
        public string AccessCode { get; set; }

        public string VerifyCode { get; set; }

        public string FacilityId { get; set; }
    }
}
