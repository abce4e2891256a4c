using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Adt.Messages
{
    /// <summary>
    /// RoomBedId is a string here, while CreateWard lists room beds as long values. An unset
    /// OutOfServiceDate reads as DateTime.MinValue, not null.
    /// </summary>
    public class InactivateBed : IMessage
    {
        public string MessageId { get; set; }
        /// <summary>
        /// Gets or sets the room bed id.
        /// </summary>
        /// <value>
        /// The room bed id.
        /// </value>
        public string RoomBedId { get; set; }

        /// <summary>
        /// Gets or sets the out of service date.
        /// </summary>
        /// <value>
        /// The out of service date.
        /// </value>
        public DateTime OutOfServiceDate { get; set; }

        /// <summary>
        /// Gets or sets the out of service reason id.
        /// </summary>
        /// <value>
        /// The out of service reason id.
        /// </value>
        public string OutOfServiceReasonId { get; set; }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
        public string Comments { get; set; }
    }
}
