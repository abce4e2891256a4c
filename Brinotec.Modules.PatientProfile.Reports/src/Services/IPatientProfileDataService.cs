/*
 * Declares the two patient lookups that report code depends on, both keyed by the numeric patient
 * ID.
 */
using System.Collections.Generic;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Reports.Services
{
    public interface IPatientProfileDataService
    {
        PatientFaceSheet GetPatientFaceSheetData(long patientId);
        List<AlternateResource> GetPatientInsuranceData(long patientId);
    }
}
