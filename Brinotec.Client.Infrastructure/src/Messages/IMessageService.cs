/*
 * Runs messages passed inline through params and yields their responses as an observable list.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Client.Infrastructure.Messages
{
    public interface IMessageService
    {
        IObservable<List<MessageResponse>> Execute(params IMessage[] messages);
    }
}
