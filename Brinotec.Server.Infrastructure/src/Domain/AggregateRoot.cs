/*
 * Gives aggregate roots identity equality: two are equal when they are the same object, or when
 * their runtime types match and the other's Id is non-null and equal. The hash mixes Id with the
 * runtime type so that it agrees with Equals.
 */
using System;

namespace Brinotec.Infrastructure.Domain
{
    public abstract class AggregateRoot<TKey> : Entity<TKey>, IEquatable<AggregateRoot<TKey>>
    {
        public virtual bool Equals(AggregateRoot<TKey> obj)
        {
            if (obj == null)
            {
                return false;
            }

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
                : GetType() == obj.GetType() && Equals(obj as AggregateRoot<TKey>);
        }

        public override int GetHashCode()
        {
            // Id has a public setter, so assigning it changes the hash; don't change Id while the
            // instance is in a hashed set or is a dictionary key.
            return (Id != null ? Id.GetHashCode() : "".GetHashCode()*397) ^ GetType().GetHashCode();
        }
    }
}
