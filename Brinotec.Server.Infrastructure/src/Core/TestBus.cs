/*
 * Implements IBus by keeping the last response in BusResponse for inspection instead of delivering
 * it; Return sets only ResponseCode.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Infrastructure.Core
{
    public class TestBus:IBus
    {
        public void Return(string code)
        {
            var response = new MessageResponse()
            {
                ResponseCode = code
            };

            BusResponse = response;
        }

        public void Reply(IMessageResponse response)
        {
            BusResponse = response;
        }

        public IMessageResponse BusResponse { get; set; }
    }
}
