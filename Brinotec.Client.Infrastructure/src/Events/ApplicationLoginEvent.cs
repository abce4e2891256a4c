/*
 * Holds a private identity and principal, and exposes neither through any member.
 */
using System.Security.Principal;

namespace Brinotec.Client.Infrastructure.Events
{
    public class ApplicationLoginEvent
    {
        private IIdentity Identity;
        private IPrincipal Principal;
    }
}
