/*
 * Checks actions by name; both CanExecute methods take params flags, so a call may pass none.
 */
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IActionCatalogService
    {
        bool CanExecute(string actionName, params object[] flags);
    }

    /// <summary>
    /// InheritedExport exports every rule class to MEF under this interface.
    /// </summary>
    [InheritedExport]
    public interface IActionRule
    {
        string ActionName { get; }

        bool CanExecute(params object[] flags);
    }
}
