/*
 * Raises error 043 when an active, eligible patient has a household income recorded but no income
 * period. It applies only when the registration parameters enable DisplayHouseholdNumberAndIncome.
 * The patient and the parameters both come from the shared data provider.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.PatientRecordChecks
{
    public class PatientsHouseholdIncomePeriodIncomplete : IPatientRecordCheck
    {
        readonly PatientRecordDataProvider patientRecordChecks;

        public PatientsHouseholdIncomePeriodIncomplete(PatientRecordDataProvider patientRecordChecks)
        {
            this.patientRecordChecks = patientRecordChecks;
        }

        public string Region
        {
            get { return "PRO"; }
        }

        public IEnumerable<string> ErrorCodes
        {
            get { yield return "043"; }
        }

        public IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn)
        {
            List<ErrorWarningNotification> notifications = new List<ErrorWarningNotification>();

            var patient = patientRecordChecks.GetPatient(patientId);
            // The parameters are read before the flags are tested. The provider substitutes
            // defaults when the facility has no parameters, so DisplayHouseholdNumberAndIncome is
            // read without a null test.
            RegistrationParameters registrationParameters = patientRecordChecks.GetRegistrationParameters();
            // HOUSEHOLD INCOME PERIOD - 043
            if (recordIsActive && eligible && registrationParameters.DisplayHouseholdNumberAndIncome)
            {
                // The Household Number and Income View appears and the Household Income Per Year field has data
                var error = new ErrorWarningNotification("043", Region, RecordNotificationStatus.ERROR);
                // A patient with no recorded income passes whatever the period is. For example,
                // TotalHouseholdIncome null with a null period raises nothing, while an income
                // value with a null period raises 043.
                if (patient.TotalHouseholdIncome.HasValue && null == patient.HouseholdIncomePeriod)
                {
                    notifications.Add(error);
                }
            }

            return notifications;
        }
    }
}
