using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    /// <summary>
    /// Value-type fields here can never be null. An unset DischargeDateTime reads as
    /// DateTime.MinValue, an unset DischargeStatusId or TransferFacilityId reads as 0, and
    /// IsReAdmit reads as false. That 0 cannot be told apart from a real id of 0.
    /// </summary>
    public class DischargePatient : IMessage
    {
        public string MessageId { get; set; }
        public long AdmissionId { get; set; }
        public string PatientId { get; set; }

        /// <summary>
        /// Gets or sets the ward location id.
        /// </summary>
        /// <value>
        /// The ward location id.
        /// </value>
        public string WardLocationId { get; set; }

        /// <summary>
        /// Gets or sets the discharge date time.
        /// </summary>
        /// <value>
        /// The discharge date time.
        /// </value>
        public DateTime DischargeDateTime { get; set; }

        /// <summary>
        /// Gets or sets the discharge status id.
        /// </summary>
        /// <value>
        /// The discharge status id.
        /// </value>
        public long DischargeStatusId { get; set; }

        /// <summary>
        /// Gets or sets the facility movement type id.
        /// </summary>
        /// <value>
        /// The facility movement type id.
        /// </value>
        public string FacilityMovementTypeId { get; set; }

        /// <summary>
        /// Gets or sets the transfer facility id.
        /// </summary>
        /// <value>
        /// The transfer facility id.
        /// </value>
        public long TransferFacilityId { get; set; }

        /// <summary>
        /// Gets or sets if is re admited.
        /// </summary>
        /// <value>
        /// If is re admited.
        /// </value>
        public bool IsReAdmit { get; set; }
    }
}
