/*
 * MEF metadata view: an export without Order metadata reads int.MaxValue, so an ascending sort
 * places it after every explicit order.
 */
using System.ComponentModel;

namespace Brinotec.Client.Infrastructure
{
    public interface IOrderMetadata
    {
        [DefaultValue(int.MaxValue)]
        int Order { get; }
    }
}
