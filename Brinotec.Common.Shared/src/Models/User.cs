using System.Collections.Generic;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// The signed-in user as the client sees him: his roles, the divisions he may use and his
    /// session times.
    /// </summary>
    public class User
    {
        public User()
        {
            Roles = new List<string>();
            AccessibleDivisions = new List<Institution>();
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string SSN { get; set; }

        public List<string> Roles { get; set; }

        public List<Institution> AccessibleDivisions { get; set; }

        public Institution DefaultDivision { get; set; }

        /// <summary>
        /// Seconds of inactivity before the session locks.
        /// </summary>
        public long LockTime { get; set; }

        /// <summary>
        /// Seconds before the session ends.
        /// </summary>
        public long LogoutTime { get; set; }

        /// <summary>
        /// The client keeps a hash of the access code here; the server never sets it.
        /// </summary>
        public string AccessCode { get; set; }

        /// <summary>
        /// The client keeps a hash of the verify code here; the server never sets it.
        /// </summary>
        public string VerifyCode { get; set; }

        /// <summary>
        /// The electronic signature the user last verified on the client.
        /// </summary>
        public string ESignature { get; set; }
    }
}
