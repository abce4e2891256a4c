/*
 * Returns a patient's profile by id and also takes a PatientsProfile callback plus a forceRefresh
 * flag.
 */
using System;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IPatientProfileService
    {
        PatientsProfile GetPatientsProfile(string patientId, bool forceRefresh, Action<PatientsProfile> callback);
        void PatientClosing(string patientId);
    }
}
