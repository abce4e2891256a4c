/*
 * Exposes a settable busy flag.
 */
namespace Brinotec.Client.Infrastructure
{
    public interface IBusyIndication
    {
        bool IsBusy { get; set; }
    }
}
