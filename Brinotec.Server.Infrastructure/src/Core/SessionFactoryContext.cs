/*
 * Identifies a session factory by server name alone, so two contexts with the same Server compare
 * equal and hash alike, as dictionary keys and sets require.
 */
using System;

namespace Brinotec.Infrastructure.Core
{
    public class SessionFactoryContext : IEquatable<SessionFactoryContext>
    {
        public string Server
        {
            get; set;
        }

        public bool Equals(SessionFactoryContext other)
        {
            return this.Server == other.Server;
        }

        public override int GetHashCode()
        {
            return this.Server.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as SessionFactoryContext;

            if (other == null)
            {
                return false;
            }

            return Equals(other);
        }
    }
}
