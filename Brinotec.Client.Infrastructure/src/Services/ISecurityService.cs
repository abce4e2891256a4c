/*
 * Login, verify-code changes and e-signature checks return observables; Verify and Logout are
 * synchronous, and the two Open methods take an id or a parameterless callback.
 */
using System;
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface ISecurityService
    {
        IObservable<User> Login(string userName, string password, string facilityId);
        void Logout();
        bool Verify(string password);
        void OpenModifyVerifyCode(string id);
        IObservable<string> ModifyVerifyCode(string accessCode, string oldVerifyCode, string verifyCode, string facilityId);
        void OpenVerifyESignature(Action callback);
        IObservable<bool> VerifyESignature(string eSignature);
    }
}
