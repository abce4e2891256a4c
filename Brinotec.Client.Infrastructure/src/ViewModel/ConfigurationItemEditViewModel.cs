using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.Regions;

using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    /// <summary>
    /// View model used for all configuration (non-patient) items.
    /// </summary>
    public class ConfigurationItemEditViewModel : EditViewModel
    {
        /// <summary>
        /// Filled by MEF composition. It stays null on instances created outside the container.
        /// </summary>
        [Import]
        public IConfigurationWorkspaceService ConfigurationWorkspaceService { get; set; }
    }
}
