/*
 * Persistent closing text for letters, keyed by a long id; Change replaces the whole text.
 */
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class FinalLetterEntity : AggregateRoot<long>
    {
        public virtual string FinalSectionOfLetter { get; set; }

        public virtual void Change(string finalSectionOfLetter)
        {
            this.FinalSectionOfLetter = finalSectionOfLetter;
        }
    }
}
