/*
 * Message payload that gives the application type picked by PatientApplicationTypeId its new
 * ApplicationType text; it carries no patient id.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Renames a type of patient application.
    /// </summary>
    [MessageDoc("For changing a Patient Application Type")]
    public class ChangePatientApplicationType : IMessage
    {
        public string MessageId { get; set; }

        public string PatientApplicationTypeId { get; set; }

        public string ApplicationType { get; set; }
    }
}
