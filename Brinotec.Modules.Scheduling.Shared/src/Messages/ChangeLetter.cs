/*
 * A command message, carrying its own message id, that changes an existing letter's name, type,
 * parent-greeting flag and the text of its opening and closing sections.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing a Letter")]
    public class ChangeLetter
        : IMessage
    {
        public string MessageId { get; set; }

        public string LetterId { get; set; }

        public string Name { get; set; }

        public string TypeId { get; set; }

        public bool GreetingsToParents { get; set; }

        public string InitialSectionOfLetter { get; set; }

        public string FinalSectionOfLetter { get; set; }
    }
}
