/*
 * Base for keyed domain objects whose equality and hash depend only on the runtime type and Id,
 * never on other property values.
 */
using Newtonsoft.Json;

namespace Brinotec.Infrastructure.Domain
{
    public abstract class Entity<TKey>
    {
        public virtual TKey Id { get; set; }

        public virtual bool Equals(Entity<TKey> obj)
        {
            if (obj == null)
            {
                return false;
            }

            // With a value-type TKey the null test always passes, so two distinct unsaved objects
            // of one type that still hold the default Id (0 for int) compare equal.
            return ReferenceEquals(this, obj) 
                ? true 
                : GetType() == obj.GetType() 
                    ? obj.Id != null && obj.Id.Equals(Id) 
                    : false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return ReferenceEquals(this, obj) 
                ? true 
                : GetType() == obj.GetType() && Equals(obj as Entity<TKey>);
        }

        public override int GetHashCode()
        {
            return (Id != null ? Id.GetHashCode() : "".GetHashCode()*101) ^ GetType().GetHashCode();
        }
    }
}
