using System;
using Brinotec.Infrastructure.Core;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Checks and changes the sign-on codes of the users held by the database, through the
    /// named queries ValidateUser and ModifyVerifyCode.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IUnitOfWork unitOfWork;

        public AuthenticationService(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// "userId^name" when the codes are valid; otherwise "0" for an unknown access code, "0^userId"
        /// for a wrong verify code, "-1^userId" when the verify code has expired and "-2^userId"
        /// when the user may not sign on to the division.
        /// </summary>
        public string ValidateUser(string accessCode, string verifyCode, string facilityId)
        {
            var query = unitOfWork.Session.GetNamedQuery("ValidateUser");
            query.SetParameter(0, accessCode);
            query.SetParameter(1, verifyCode);
            query.SetParameter(2, facilityId);
            return Convert.ToString(query.UniqueResult());
        }

        /// <summary>
        /// "1" when the verify code was changed, otherwise "0^reason".
        /// </summary>
        public string ModifyVerifyCode(string accessCode, string oldVerifyCode, string newVerifyCode, string facilityId)
        {
            var query = unitOfWork.Session.GetNamedQuery("ModifyVerifyCode");
            query.SetParameter(0, accessCode);
            query.SetParameter(1, oldVerifyCode);
            query.SetParameter(2, newVerifyCode);
            query.SetParameter(3, facilityId);
            return Convert.ToString(query.UniqueResult());
        }
    }
}
