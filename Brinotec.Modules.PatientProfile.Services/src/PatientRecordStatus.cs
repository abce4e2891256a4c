/*
 * Looks up a patient's banner record by id through the domain repository and returns its
 * last-update time, with DateTime.MinValue meaning no record was found.
 */
namespace Brinotec.Modules.PatientProfile.Services
{
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Repository;

    using System;
    using System.Globalization;

    public class PatientRecordStatus : IPatientRecordStatus
    {
        private IDomainRepository repository;

        public PatientRecordStatus(IDomainRepository repository)
        {
            this.repository = repository;
        }

        public DateTime LastUpdatedBy(long patientId)
        {
            // Only negative ids are rejected, before any repository call; zero passes through.
            if (patientId < 0)
            {
                throw new ArgumentException();
            }

            var patientBanner = this.repository.GetById<PatientBanner>(patientId.ToString(CultureInfo.InvariantCulture));

            if (patientBanner != null)
            {
                return patientBanner.DateOfLastUpdate;
            }

            return DateTime.MinValue;
        }
    }
}
