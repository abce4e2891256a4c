namespace Brinotec.Infrastructure.Core
{
    /// <summary>
    /// Marks a message handler, so the handler scan can find every IMessageHandler&lt;T&gt;.
    /// </summary>
    public interface IMessageHandler
    {
    }
}
