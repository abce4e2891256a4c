/*
 * Declares adding and removing a patient's insurance category sequence entry, identified by
 * patient, category and effective priority date. Both calls return a string result, or null when
 * nothing comes back.
 */
using System;
using Brinotec.Modules.PatientInsurance.Models;
namespace Brinotec.Modules.PatientInsurance.Services
{
    public interface IPatientInsuranceCategorySequenceService
    {
        /// <summary>
        /// deletePrevious is passed on to the data layer and is not acted on by the service itself.
        /// </summary>
        string AddCategorySequence(string patientId, string insurerId, string categoryId, DateTime effectiveDateOfPriority, DateTime? eligStartDate, DateTime? eligEndDate, string user, int priority, string coverageType,
                                                      string policyNumber, string policyHolder, string planId, string recordPtr, bool deletePrevious);
        string RemoveCategorySequence(string patientId, DateTime effectiveDateOfPriority, string categoryId);
    }
}
