/*
 * Static helpers for reports. The name helpers each open and dispose their own unit of work
 * through ReportsContainerProvider, so they need the kernel set and a current HTTP request.
 */
using System;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Modules.PatientInsurance.Reports
{
    public class UtilityFunctions
    {
        public static string LoggedInUserName(string userId)
        {
            var session = ReportsContainerProvider.Instance.GetUnitOfWork();

            using (session)
            {
                session.StartSession();
                // If the session's user name is empty, an empty string is returned.
                return !string.IsNullOrEmpty(session.UserName.ToString()) ? session.UserName.Value : string.Empty;
            }
        }

        public static string FacilityName(string facilityId)
        {
            var session = ReportsContainerProvider.Instance.GetUnitOfWork();

            using (session)
            {
                return session.LoadFacilityName(facilityId);
            }
        }

        public static DateTime ConvertToDate(string cacheDate)
        {
            return cacheDate.FromInternal();
        }
    }
}
