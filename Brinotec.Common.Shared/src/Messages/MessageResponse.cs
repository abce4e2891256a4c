namespace Brinotec.Common.Messages
{
    /// <summary>
    /// The reply to one message: the id of the message, the id of the record it touched, whether it
    /// succeeded and the code of the error or warning.
    /// </summary>
    public class MessageResponse : IMessageResponse
    {
        public MessageResponse()
        {
        }

        public MessageResponse(string messageId)
            : this(messageId, null)
        {
        }

        public MessageResponse(string messageId, string entityId)
            : this(messageId, entityId, ResponseType.Success)
        {
        }

        public MessageResponse(string messageId, string entityId, ResponseType responseType)
            : this(messageId, entityId, responseType, null)
        {
        }

        public MessageResponse(string messageId, string entityId, ResponseType responseType, string responseCode)
        {
            MessageId = messageId;
            EntityId = entityId;
            ResponseType = responseType;
            ResponseCode = responseCode;
        }

        public string MessageId { get; set; }

        public string EntityId { get; set; }

        public ResponseType ResponseType { get; set; }

        public string ResponseCode { get; set; }
    }
}
