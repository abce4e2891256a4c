/*
 * Message replacing the patient's family details. It covers the father's and mother's names,
 * birthplaces, employers, phones and emails, the spouse's employer, and household size and income
 * together with the income period.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Family Detail")]
    public class ChangePatientFamilyDetail : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// The father and mother fields run in parallel, except that the mother's name field holds
        /// her maiden name.
        /// </summary>
        public string FathersName { get; set; }

        public string FathersBirthCity { get; set; }

        public string FathersBirthStateId { get; set; }

        public string FathersEmployerId { get; set; }

        public string FathersPhone { get; set; }

        public string FathersCellPhone { get; set; }

        public string FathersEmailAddress { get; set; }

        public string MothersMaidenName { get; set; }

        public string MothersBirthCity { get; set; }

        public string MothersBirthStateId { get; set; }

        public string MothersEmployerId { get; set; }

        public string MothersPhone { get; set; }

        public string MothersCellPhone { get; set; }

        public string MothersEmailAddress { get; set; }

        public string SpousesEmployerId { get; set; }

        /// <summary>
        /// Household size and income are nullable so they can be sent unset; the income is a double
        /// that is read together with HouseholdIncomePeriodId.
        /// </summary>
        public int? NumberInHouseHold { get; set; }

        public double? TotalHouseholdIncome { get; set; }

        public string HouseholdIncomePeriodId { get; set; }
    }
}
