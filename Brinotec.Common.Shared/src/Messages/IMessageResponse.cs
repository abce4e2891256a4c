/*
 * Responses carry MessageId, EntityId, ResponseType and ResponseCode, all settable.
 */
namespace Brinotec.Common.Messages
{
    public interface IMessageResponse
    {
        string MessageId { get; set; }

        string EntityId { get; set; }

        ResponseType ResponseType { get; set; }

        string ResponseCode { get; set; }
    }
}
