using Brinotec.Modules.Scheduling.Resources;

namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// The facts about a target slot that decide whether a booking there is an overbook, and
    /// whether the user may make it.
    /// </summary>
    public class OverbookCheck
    {
        /// <summary>
        /// The places of the access block covering the start, or -1 when no block covers it.
        /// </summary>
        public int Allowed { get; set; }

        /// <summary>
        /// The most active appointments at one time within the span.
        /// </summary>
        public int Conflicts { get; set; }

        public bool IsPreventAccess { get; set; }

        public bool IsHoliday { get; set; }

        public bool MasterOverbook { get; set; }

        public bool Overbook { get; set; }

        public int MaxOverbooksPerDay { get; set; }

        /// <summary>
        /// The overbooks the clinic already has on that day.
        /// </summary>
        public int OverbookCount { get; set; }

        /// <summary>
        /// A booking is an overbook outside every access block, in a block closed to access, on
        /// a holiday, or when the block's places are all taken.
        /// </summary>
        public bool IsOverbookRequired()
        {
            return Allowed < 0 || IsPreventAccess || IsHoliday || Conflicts >= Allowed;
        }

        /// <summary>
        /// A master overbook may always overbook, past the day's limit too, after a warning. An
        /// ordinary overbook right covers only a full block while the day's limit is not reached.
        /// The reason is the warning to confirm when true, the refusal when false.
        /// </summary>
        public bool CanOverbook(out string reason, ScheduleAction action = ScheduleAction.Normal)
        {
            var limitReached = OverbookCount >= MaxOverbooksPerDay;

            if (MasterOverbook)
            {
                reason = limitReached
                             ? ConfirmationStrings.MaximumOverbooksReachedButUserIsMaster
                             : action == ScheduleAction.Migrate
                                   ? ConfirmationStrings.MigrateMasterOverbook
                                   : action == ScheduleAction.Reschedule
                                         ? ConfirmationStrings.ReScheduleUserCanOverbook
                                         : ConfirmationStrings.UserCanOverbook;
                return true;
            }

            if (Allowed < 0 || IsPreventAccess || IsHoliday)
            {
                reason = action == ScheduleAction.Normal
                             ? SchedulingErrorStrings.TimeSlotIsNotValid
                             : ConfirmationStrings.ReScheduleRequiresMasterOverbook;
                return false;
            }

            if (limitReached)
            {
                reason = action == ScheduleAction.Normal
                             ? ConfirmationStrings.MaximumOverbooksReached
                             : ConfirmationStrings.ReScheduleRequiresMasterOverbook;
                return false;
            }

            if (Overbook)
            {
                reason = action == ScheduleAction.Normal
                             ? ConfirmationStrings.UserCanOverbook
                             : ConfirmationStrings.ReScheduleUserCanOverbook;
                return true;
            }

            reason = action == ScheduleAction.Normal
                         ? ConfirmationStrings.UserCannotOverbook
                         : ConfirmationStrings.ReScheduleRequiresMasterOverbook;
            return false;
        }
    }
}
