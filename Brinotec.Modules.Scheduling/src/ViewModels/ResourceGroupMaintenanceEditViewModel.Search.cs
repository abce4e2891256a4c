using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class ResourceGroupMaintenanceEditViewModel
    {
        /// <summary>
        /// Finds the facility's clinics by name (GET GrouvellaTo/Search/{text}) to add to the group.
        /// </summary>
        private void OnGrouvellaToSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<ResourceGrouvellaTo>("GrouvellaTo", "Search", SearchResults.Text(args)), args, GrouvellaToResults);
        }
    }
}
