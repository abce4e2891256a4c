using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Renames an employer group insurance plan or changes its number.
    /// </summary>
    [MessageDoc("For changing an Employer Group Insurance")]
    public class ChangeEmployerGroupInsurance : IMessage
    {
        public string MessageId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string GroupName { get; set; }

        public string GroupNumber { get; set; }
    }
}
