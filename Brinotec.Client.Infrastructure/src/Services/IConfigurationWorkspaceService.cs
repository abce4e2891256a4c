/*
 * Takes a Prism region manager through a setter and opens configuration use cases by URI, with a
 * NavigationResult callback and an optional UriQuery.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IConfigurationWorkspaceService
    {
        void SetConfigurationRegionManager(IRegionManager region);
        void OpenConfigurationUseCase(string usecaseUri, System.Action<NavigationResult> navigationCallback, UriQuery query = null);
    }
}
