using System;
using Brinotec.Modules.PatientInsurance.Models;
namespace Brinotec.Modules.PatientInsurance.Services
{
    public interface IPatientInsuranceCategorySequenceService
    {
        /// <summary>
        /// Dates are sent as text. Eligibility dates are optional.
        /// </summary>
        string AddCategorySequence(string patient, string insurer, string category, DateTime Effec, DateTime? eligb, DateTime? elige, string person, int priority, string coverage,
                                                      string policyNumber, string policyHolder, string plan, string recordPtr, bool deletePrevious);
        /// <summary>
        /// The third argument is used as the category to remove.
        /// </summary>
        string RemoveCategorySequence(string patient, DateTime Effec, string coverage);
    }
}
