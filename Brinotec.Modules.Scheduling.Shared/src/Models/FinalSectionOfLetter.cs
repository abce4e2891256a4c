/*
 * Model with a string id holding one text value, FinalLetterSection.
 */
using Brinotec.Common;
using Brinotec.Modules.Scheduling;

namespace Brinotec.Modules.Scheduling.Models
{
    public class FinalSectionOfLetter : Model<string>
    {
        public string FinalLetterSection { get; set; }
    }
}
