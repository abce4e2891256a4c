/*
 * Passes a string payload on for transport; callers get no result back.
 */
namespace Brinotec.Infrastructure.Service
{
    public interface ITransportService
    {
        void Transport(string content);
    }
}
