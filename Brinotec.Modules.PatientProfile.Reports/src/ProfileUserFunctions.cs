using Brinotec.Modules.PatientInsurance.Reports;

namespace Brinotec.Modules.PatientProfile.Reports
{
    /// <summary>
    /// Static helpers called from the patient profile reports' expressions; the names come from the insurance
    /// reports' UtilityFunctions.
    /// </summary>
    public static class ProfileUserFunctions
    {
        public static string FacilityName(string facilityId)
        {
            return UtilityFunctions.FacilityName(facilityId);
        }

        public static string LoggedInUserName(string userId)
        {
            return UtilityFunctions.LoggedInUserName(userId);
        }

        /// <summary>
        /// Comma-joins the items, each in single quotes; e.g. {1,2} gives "'1','2'".
        /// </summary>
        public static string ArrayToString1(object[] obj)
        {
            string arrayString = "";
            foreach (var item in obj)
            {
                arrayString = arrayString + "'" + item + "',";
            }
            return arrayString != "" ? arrayString.Remove(arrayString.Length - 1, 1) : arrayString;
        }
    }
}
