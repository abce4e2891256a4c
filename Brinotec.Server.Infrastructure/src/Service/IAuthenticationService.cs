/*
 * Validates a user's access and verify codes for a facility and changes the verify code, each
 * returning a string.
 */
namespace Brinotec.Infrastructure.Service
{
    public interface IAuthenticationService
    {
        string ValidateUser(string accessCode, string verifyCode, string facilityId);

        string ModifyVerifyCode(string accessCode, string oldVerifyCode, string newVerifyCode, string facilityId);
    }
}
