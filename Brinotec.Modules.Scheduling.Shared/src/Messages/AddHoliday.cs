/*
 * Defines the message that carries a new holiday's name and date along with its own message ID.
 */
namespace Brinotec.Modules.Scheduling.Messages
{
    using System;
    using Brinotec.Common.Messages;

    public class AddHoliday : IMessage
    {
        public string MessageId { get; set; }

        public string HolidayName { get; set; }

        public DateTime HolidayDate { get; set; }
    }
}
