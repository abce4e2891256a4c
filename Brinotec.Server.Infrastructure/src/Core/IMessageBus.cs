/*
 * Contract for sending a class-typed IMessage and getting its IMessageResponse through a callback
 * rather than a return value.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Infrastructure.Core
{
    public interface IMessageBus
    {
        void Send<TMessage>(TMessage message, Action<IMessageResponse> action) where TMessage : class, IMessage;
    }
}
