/*
 * Messages carry a MessageId, settable after construction.
 */
namespace Brinotec.Common.Messages
{
    public interface IMessage
    {
        string MessageId { get; set; }
    }
}
