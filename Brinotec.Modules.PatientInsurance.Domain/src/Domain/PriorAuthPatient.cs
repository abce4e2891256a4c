/*
 * Keeps a patient's prior authorizations in a list that the constructor starts empty, and hands
 * out a single authorization record, creating it on first request.
 */
using System.Collections.Generic;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PriorAuthPatient : AggregateRoot<long>
    {
        public PriorAuthPatient()
        {
            PatientPriorAuthorizations = new List<PatientPriorAuthorization>();
        }

        public virtual IList<PatientPriorAuthorization> PatientPriorAuthorizations { get; set; }

        /// <summary>
        /// Returns the first stored authorization without looking at its Patient. The patient
        /// argument is used only when the list is empty: it builds a new record, appends it, and
        /// later calls return that same record.
        /// </summary>
        public virtual PatientPriorAuthorization GetPatientPriorAuthorization(Patient patient)
        {
            if (PatientPriorAuthorizations.Count > 0)
            {
                return PatientPriorAuthorizations[0];
            }

            var patientPriorAuthorization = new PatientPriorAuthorization
                    {
                        Patient = patient
                    };
            PatientPriorAuthorizations.Add(patientPriorAuthorization);
            return patientPriorAuthorization;
        }
    }
}
