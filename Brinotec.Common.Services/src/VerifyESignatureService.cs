/*
 * Checks a user's electronic signature with the VerifyeSignature named query, binding the user id
 * and the signature text as positional parameters.
 */
using Brinotec.Infrastructure.Core;

namespace Brinotec.Common.Services
{
    public class VerifyESignatureService : IVerifyESignatureService
    {
        private readonly IUnitOfWork unitOfWork;

        public VerifyESignatureService(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        private static string CustomSql => "VerifyeSignature";

        public string VerifyESignature(string userLocation, string userId, string eSignatures)
        {
            var verifyeSignatureSQL = unitOfWork.Session.GetNamedQuery(CustomSql);
            verifyeSignatureSQL.SetParameter(0, userId);
            verifyeSignatureSQL.SetParameter(1, eSignatures);

            var result = verifyeSignatureSQL.UniqueResult();

            // A null result and "0" both yield null, and any other result is returned as text, so
            // a result of "1" returns "1".
            if (result == null)
            {
                return null;
            }
            if (!result.ToString().Equals("0"))
            {
                return result.ToString();
            }

            return null;
        }
    }
}
