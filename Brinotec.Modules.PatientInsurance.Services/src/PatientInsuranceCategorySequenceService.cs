/*
 * Sends category sequence add and remove requests to two named queries on the unit of work's
 * session. Parameters are bound by position, and the single result is returned as a string. Dates
 * are sent as month/day/year text, not as date values. The class keeps no state beyond the
 * injected unit of work.
 */
using System;
using Brinotec.Infrastructure.Core;
using NHibernate;
namespace Brinotec.Modules.PatientInsurance.Services
{
    public class PatientInsuranceCategorySequenceService : IPatientInsuranceCategorySequenceService
    {
        private readonly IUnitOfWork unitOfWork;
        public PatientInsuranceCategorySequenceService(IUnitOfWork unitOfWork)
		{
            this.unitOfWork  = unitOfWork;
		}
        /// <summary>
        /// This name must match a named query registered in the NHibernate mappings, or
        /// GetNamedQuery fails.
        /// </summary>
        private static string PatientInsuranceAddCategorySequenceCustomSql
        {
            get { return "PatientInsuranceAddCategorySequence"; }
        }
        private static string InsuranceRemoveCategorySequenceCustomSql
        {
            get { return "PatientInsuranceRemoveCategorySequence"; }
        }
        public string AddCategorySequence(string patient, string insurer, string category, DateTime Effec, DateTime? eligb, DateTime? elige, string person, int priority, string coverage,
                                     string policyNumber, string policyHolder, string plan, string recordPtr, bool deletePrev)
        {
            IQuery query = unitOfWork.Session.GetNamedQuery(PatientInsuranceAddCategorySequenceCustomSql);
            // Positions 0 to 13 must match the order the named query expects; only position
            // counts, not parameter names.
            query.SetParameter(0, patient);
            query.SetParameter(1, insurer);
            query.SetParameter(2, category);
            // In the format, "/" becomes the current culture's date separator, so the text depends
            // on the thread culture.
            query.SetParameter(3, Effec.ToString("M/d/yyyy"));
            // A missing eligibility date binds as null, not as an empty string.
            query.SetParameter(4, eligb.HasValue ? eligb.Value.ToString("M/d/yyyy") : null);
            query.SetParameter(5, elige.HasValue ? elige.Value.ToString("M/d/yyyy") : null);
            query.SetParameter(6, person);
            query.SetParameter(7, priority);
            query.SetParameter(8, coverage);
            query.SetParameter(9, policyNumber);
            query.SetParameter(10, policyHolder);
            query.SetParameter(11, plan);
            query.SetParameter(12, recordPtr);
            // The flag is sent as the text "1" or "0", not as a boolean.
            query.SetParameter(13, deletePrev ? "1" : "0");
            object result = query.UniqueResult();
            // UniqueResult throws if more than one row comes back, while no row gives null.
            if (result == null)
                return null;
            return result.ToString();
        }

        public string RemoveCategorySequence(string patient, DateTime Effec, string category)
        {
            IQuery query = unitOfWork.Session.GetNamedQuery(InsuranceRemoveCategorySequenceCustomSql);
            query.SetParameter(0, patient);
            // The category binds before the date, although the method receives the date first.
            query.SetParameter(1, category);
            query.SetParameter(2, Effec.ToString("M/d/yyyy"));
            object result = query.UniqueResult();
            if (result == null)
                return null;
            return result.ToString();

        }
    }
}
