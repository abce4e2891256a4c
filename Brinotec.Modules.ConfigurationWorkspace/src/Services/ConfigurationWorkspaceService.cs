/*
 * Navigates the settings use-case region to a named view, using a region manager handed in after
 * construction rather than the imported one.
 */
namespace Brinotec.Modules.ConfigurationWorkspace.Services {
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import, so a region manager set on
    /// one instance is not seen by another.
    /// </summary>
    [System.ComponentModel.Composition.ExportAttribute(typeof(Brinotec.Client.Infrastructure.Services.IConfigurationWorkspaceService))]
    [System.ComponentModel.Composition.PartCreationPolicyAttribute(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class ConfigurationWorkspaceService : Brinotec.Client.Infrastructure.Services.IConfigurationWorkspaceService {
        [System.ComponentModel.Composition.ImportAttribute]
        public Microsoft.Practices.Prism.Regions.IRegionManager RegionManager {
            get;
            set;
        }
        /// <summary>
        /// SetConfigurationRegionManager must run first, or _configurationRegionManager is null.
        /// The query's string form is appended directly to usecaseUri, so usecaseUri should be a
        /// bare relative view name such as "TableMaintenanceConfigurationView".
        /// </summary>
        public void OpenConfigurationUseCase(string usecaseUri, System.Action<Microsoft.Practices.Prism.Regions.NavigationResult> navigationCallback, Microsoft.Practices.Prism.UriQuery query = null) {
            if (query == null) {
                query = new Microsoft.Practices.Prism.UriQuery();
            }
            this._configurationRegionManager.RequestNavigate("ConfigurationUseCaseRegion", new System.Uri(usecaseUri + query, System.UriKind.Relative), navigationCallback, true);
        }
        public void SetConfigurationRegionManager(Microsoft.Practices.Prism.Regions.IRegionManager region) {
            this._configurationRegionManager = region;
        }
        private Microsoft.Practices.Prism.Regions.IRegionManager _configurationRegionManager;
    }
}
