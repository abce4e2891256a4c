/*
 * Serves an auto-complete box with the ward locations that match the typed text.
 */
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class RoombedConfigurationBulkBedsViewModel
    {
        /// <summary>
        /// Ward look-up for the new beds (GET WardLocations/Search/{text}).
        /// </summary>
        private void OnWardSearch(AutoCompleteSearchCommandArgs args)
        {
            // The search text is read from the args, and the wards the data query returns are
            // filled, with the args, into WardSearchResults.
            SearchResults.Fill(DataQueryService.GetDataItems<WardLocation>("WardLocations", "Search", SearchResults.Text(args)), args, WardSearchResults);
        }
    }
}
