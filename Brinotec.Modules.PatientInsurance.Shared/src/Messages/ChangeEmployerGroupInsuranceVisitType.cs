using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Changes the group number of an employer group insurance plan for a visit type.
    /// </summary>
    [MessageDoc("For changing a Visit Type of an Employer Group Insurance")]
    public class ChangeEmployerGroupInsuranceVisitType : IMessage
    {
        public string MessageId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string GroupInsuranceVisitTypeId { get; set; }

        public long? VisitTypeId { get; set; }

        public string VisitTypeGroupNumber { get; set; }
    }
}
