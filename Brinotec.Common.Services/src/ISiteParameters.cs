/*
 * Contract for per-file mandatory field settings and for system lock and logout times.
 */
using Brinotec.Common.Models;

namespace Brinotec.Common.Services
{
    public interface ISiteParameters
    {
        MandatoryFieldsSite GetSiteParameters(string file);
        long GetSystemLockTime();
        long GetSystemLogoutTime();
    }
}
