using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    //
    // Message for Edit/Modify Holiday
    //
    public class EditHoliday
        : IMessage
    {
        /// <summary>
        /// HolidayDate is not nullable, so a sender that leaves it unset sends DateTime.MinValue
        /// rather than no date.
        /// </summary>
        public string MessageId { get; set; }

        //
        // Id of the Existing Holiday we want to modify.  
        //
        public string HolidayId { get; set; }

        //
        // Name of the Holiday to be modified. 
        //
        public string HolidayName { get; set; }

        //
        //   Date on which Holiday is present. 
        //
        public DateTime HolidayDate { get; set; }
    }
}
