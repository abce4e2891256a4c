/*
 * Persistent letter opening with a name, letter type, parent-greeting flag and opening text.
 * ChangeLetter updates the name, type and flag but leaves InitialSectionOfLetter untouched, so
 * that text is set through its property.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class InitialLetterEntity : AggregateRoot<long>
    {

        public virtual string Name { get; set; }
        public virtual LetterType Type { get; set; }

        public virtual string InitialSectionOfLetter { get; set; }

        public virtual bool GreetingsToParents { get; set; }

        public virtual void ChangeLetter(string name, LetterType letterType, bool greetingsToParents)
        {
            this.Name = name;
            this.Type = letterType;
            this.GreetingsToParents = greetingsToParents;
        }
    }
}
