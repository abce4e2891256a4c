/*
 * Model with a string id that holds one text value, InitialLetterSection.
 */
using Brinotec.Common;
using Brinotec.Modules.Scheduling;

namespace Brinotec.Modules.Scheduling.Models
{
    public class InitialSectionOfLetter : Model<string>
    {
        public string InitialLetterSection { get; set; }
    }
}
