/*
 * Implements IModelComponent rather than deriving from Model, and groups parent, spouse employer
 * and household details of one patient. Father and mother each get the same set of fields: name,
 * birth city and state, employer, phone, cell phone and email address. Household size and total
 * income are nullable, so an unanswered question stays distinct from zero, while
 * HouseholdIncomePeriod gives the period the income figure covers.
 */
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The parents, spouse's employer and household of a patient.
    /// </summary>
    public class Family : IModelComponent
    {
        public string FathersName { get; set; }

        public string FathersBirthCity { get; set; }

        public State FathersBirthState { get; set; }

        public Employer FathersEmployer { get; set; }

        public string FathersPhone { get; set; }

        public string FathersCellPhone { get; set; }

        public string FathersEmailAddress { get; set; }

        public string MothersMaidenName { get; set; }

        public string MothersBirthCity { get; set; }

        public State MothersBirthState { get; set; }

        public Employer MothersEmployer { get; set; }

        public string MothersPhone { get; set; }

        public string MothersCellPhone { get; set; }

        public string MothersEmailAddress { get; set; }

        public Employer SpousesEmployer { get; set; }

        public HouseholdIncomePeriod HouseholdIncomePeriod { get; set; }

        public int? NumberInHousehold { get; set; }

        public double? TotalHouseholdIncome { get; set; }
    }
}
