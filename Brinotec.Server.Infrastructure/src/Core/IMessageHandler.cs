/*
 * Typed handler for one message type; the in modifier lets a handler of a base message type stand
 * in for derived types.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Infrastructure.Core
{
    public interface IMessageHandler<in TMessage> : IMessageHandler
        where TMessage : IMessage
    {
        void Handle(TMessage message);
    }
}
