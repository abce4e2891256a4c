/*
 * Dispatches a message to the IMessageHandler<T> resolved from the kernel for its runtime type and
 * delivers one response to the caller's callback. Return and Reply deliver through the stored
 * callback and clear it. If neither has done so by the end of Handle, Send answers with an
 * OperationSuccessful response. The current message and callback live in fields, so one instance
 * serves one Send at a time.
 */
using System;
using Brinotec.Common.Messages;
using Ninject;

namespace Brinotec.Infrastructure.Core
{
    public sealed class MessageBus : IMessageBus, IBus
    {
        private readonly ILogger log;
        private bool inError;
        private Action<IMessageResponse> responseDelegate;
        private IMessage currentMessage;

        public MessageBus(IKernel container, ILogger logger)
        {
            Container = container;
            this.log = logger;
            this.inError = false;
        }

        private IKernel Container { get; set; }

        public bool Continue { get; set; }

        public void Send<TMessage>(TMessage message, Action<IMessageResponse> action) where TMessage : class, IMessage
        {
            var messageType = message.GetType();

            this.log.Info(String.Format("Handling message: {0}", messageType));
            currentMessage = message;
            responseDelegate = action;
            
            // Uses message.GetType(), not TMessage, so a message sent through a base type still
            // reaches the handler for its concrete type.
            var handlerType = typeof (IMessageHandler<>).MakeGenericType(new Type[] {messageType});
            var handleCall = handlerType.GetMethod("Handle");

            var handler = Container.Get(handlerType);

            handleCall.Invoke(handler, new object[] {message});
            if (responseDelegate != null)
            {
                var response = new MessageResponse(message.MessageId, null, ResponseType.OperationSuccessful, null);

                action(response);
            }
        }

        public void Return(string errorCode)
        {
            // inError is never reset, so after a Return this instance ignores every later Reply.
            inError = true;
            var response = new MessageResponse(currentMessage.MessageId)
            {
                ResponseType = ResponseType.ContainsErrors,
                ResponseCode = errorCode
            };
            responseDelegate(response);
            responseDelegate = null;
        }

        public void Reply(IMessageResponse message)
        {
            if (!inError)
            {
                responseDelegate(message);
                responseDelegate = null;
            }
        }
    }
}
