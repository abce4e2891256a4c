using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Gives an employer group insurance plan a group number for a visit type.
    /// </summary>
    [MessageDoc("For adding a Visit Type to an Employer Group Insurance")]
    public class AddEmployerGroupInsuranceVisitType : IMessage
    {
        public string MessageId { get; set; }

        public string GroupInsuranceId { get; set; }

        public string GroupInsuranceVisitTypeId { get; set; }

        public long? VisitTypeId { get; set; }

        public string VisitTypeGroupNumber { get; set; }
    }
}
