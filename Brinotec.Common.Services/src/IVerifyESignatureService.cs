/*
 * Contract for checking a user's electronic signature, returning text or null.
 */
namespace Brinotec.Common.Services
{
    public interface IVerifyESignatureService
    {
        string VerifyESignature(string userLocation, string userId, string eSignatures);
    }
}
