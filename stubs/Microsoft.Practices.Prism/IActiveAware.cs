// Stand-in for Prism 4's IActiveAware: regions set IsActive on the views and view models they activate.
using System;

namespace Microsoft.Practices.Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
