namespace Brinotec.Common
{
    /// <summary>
    /// Base of the notifications pushed to the clients.
    /// </summary>
    public class Signal
    {
    }
}
