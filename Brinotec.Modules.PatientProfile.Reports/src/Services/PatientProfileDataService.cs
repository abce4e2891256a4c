/*
 * Answers both report lookups by querying the injected repository on each call, keeping no state
 * besides it.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientProfile.Reports.Services
{
    public class PatientProfileDataService : IPatientProfileDataService
    {
        readonly IQueryRepository repository;

        public PatientProfileDataService(IQueryRepository repository)
        {
            this.repository = repository;
        }


        public PatientFaceSheet GetPatientFaceSheetData(long patientId)
        {
            // Yields null when no face sheet has this ID, else the first match.
            var patient = repository
                .Query<PatientFaceSheet>()
                .Where(pat => pat.ID == patientId)
                .FirstOrDefault();

            return patient;
        }

        public List<AlternateResource> GetPatientInsuranceData(long patientId)
        {
            // Patient is compared as text, so the ID becomes its decimal string, e.g. 42 becomes
            // "42"; no match gives an empty list.
            var medicalResource = repository
                .Query<AlternateResource>()
                .Where(med => med.Patient == patientId.ToString())
                .ToList();


            return medicalResource;
        }
    }
}
