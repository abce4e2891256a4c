/*
 * Lists insured persons recorded as alternate resources for a patient, filtered by insurer type
 * and a boolean status flag.
 */
using System.Collections.Generic;
using Brinotec.Common;

namespace Brinotec.Infrastructure.ModuleService
{
    public interface IPatientAlternateResource
    {
        List<InsuredPerson> GetAlternateResources(string patientId, PatientInsurerType insurerType, bool status);
    }
}
