using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    //
    // Message for Remove Holiday
    // 
    public class RemoveHoliday
        : IMessage
    {
        /// <summary>
        /// Only the holiday id is sent. Nothing else identifies the holiday.
        /// </summary>
        public string MessageId { get; set; }

        //
        // Id of the Holiday we want to remove. 
        //
        public string HolidayId { get; set; }
    }
}
