/*
 * Contract for answering a message, either with a bare string code or with a full response object.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Infrastructure.Core
{
    public interface IBus
    {
        void Return(string code);
        void Reply(IMessageResponse response);
    }
}
