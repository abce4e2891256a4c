/*
 * Adds no members to AdaptingCollection<T, M>, so it behaves exactly like that base under its own
 * name.
 */
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure
{
    public class OrderingCollection<T, M> : AdaptingCollection<T, M>
    {
         
    }
}
