/*
 * Carries the ID, name and number of an employer group insurance plan to be added; it is not tied
 * to a patient.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds an employer group insurance plan.
    /// </summary>
    [MessageDoc("For adding an Employer Group Insurance")]
    public class AddEmployerGroupInsurance : IMessage
    {
        public string MessageId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string GroupName { get; set; }

        public string GroupNumber { get; set; }
    }
}
