/*
 * Request to add a letter with its name, type id, the GreetingsToParents flag, and the text of its
 * initial and final sections.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Adding a Letter")]
    public class AddLetter
        : IMessage
    {
        public string MessageId { get; set; }

        public string Name { get; set; }

        public string TypeId { get; set; }

        public bool GreetingsToParents { get; set; }

        public string InitialSectionOfLetter { get; set; }

        public string FinalSectionOfLetter { get; set; }
    }
}
