/*
 * Declares patient insurance lookups for default status values, application status and whether
 * Medicare, railroad or insurer records exist. Patient ids are strings here, not longs.
 */
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Services
{
    public interface IPatientInsurance
    {
        Models.OverallStatusOfApplication DefaultOverallStatus();
        Brinotec.Common.Models.EmploymentStatus DefaultEmploymentStatus();
        ApplicationStatus GetApplicationStatus(string statusId);
        bool DoesPatientHaveActiveMedicareResource(string patientId);
        bool DoesPatientHaveActiveRailRoadResource(string patientId);
        bool IsInsurerExist(string name, long entityid);
    }

}
