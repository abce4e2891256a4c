/*
 * Checks in region "GUR" that every active guarantor of an active, eligible patient has a complete
 * address. The first PatientGuarantor record for the patient is read, and its active entries are
 * walked. Employer and insurer guarantors are checked through their own address, and patient
 * guarantors through the patient profile service. Each incomplete address adds its own "012"
 * error, tagged with that entry's Id as "InsuranceId".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.PatientRecordChecks
{
    public class GuarantorChecks : IPatientRecordCheck
    {
        readonly IQueryRepository repository;
        readonly IPatientProfileService profileService;

        public GuarantorChecks(IQueryRepository repository, 
            IPatientProfileService profileService)
        {
            this.repository = repository;
            this.profileService = profileService;
        }

        public string Region
        {
            get { return "GUR"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "012"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, DateTime updatedOn)
        {
            var notifications = new List<ErrorWarningNotification>();
            // Inactive or ineligible records get no guarantor check at all.
            if (!recordIsActive || !eligible) return notifications;

            // Only the first matching PatientGuarantor is used if several exist.
            var patientGuarantor = repository.Query<PatientGuarantor>().FirstOrDefault(x => x.Patient.ID == patientId.ToString(CultureInfo.InvariantCulture));

            if(patientGuarantor == null) return notifications;

            // Inactive entries are skipped, and any guarantor type outside the three cases falls
            // through the switch with no notification.
            foreach(var guarantor in patientGuarantor.PatientGuarantorEntries.Where(x=>x.IsActive()))
            {
                var guarantorType = guarantor.GetGuarantorType();

                switch(guarantorType)
                {
                    case GuarantorType.Employer:
                        // The notification is built before the address test and is simply dropped
                        // when the address is complete.
                        var employerNotification = new ErrorWarningNotification("012", Region, RecordNotificationStatus.Error);
                        employerNotification.AddParameter("InsuranceId", guarantor.Id);
                        // Two active employer entries with incomplete addresses give two "012"
                        // errors, told apart by their InsuranceId parameter.
                        if (!guarantor.Employer.IsAddressComplete())
                        {
                            notifications.Add(employerNotification);
                        }
                        break;
                    case GuarantorType.Insurer:
                        var insurerNotification = new ErrorWarningNotification("012", Region, RecordNotificationStatus.Error);
                        insurerNotification.AddParameter("InsuranceId", guarantor.Id);
                        if (!guarantor.Insurer.IsAddressComplete())
                        {
                            notifications.Add(insurerNotification);
                        }
                        break;
                    case GuarantorType.Patient:
                        var patientNotification = new ErrorWarningNotification("012", Region, RecordNotificationStatus.Error);
                        patientNotification.AddParameter("InsuranceId", guarantor.Id);
                        // A patient guarantor is checked by the guarantor patient's ID through the
                        // profile service, not through data held on the entry.
                        if (!profileService.IsAddressComplete(guarantor.Patient.ID))
                        {
                            notifications.Add(patientNotification);
                        }
                        break;
                }
            }
            return notifications;
        }
    }
}
