using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class RoombedConfigurationEditViewModel
    {
        /// <summary>
        /// Ward look-up for "wards which can assign" (GET WardLocations/Search/{text}).
        /// </summary>
        private void OnWardSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<WardLocation>("WardLocations", "Search", SearchResults.Text(args)), args, WardSearchResults);
        }

        /// <summary>
        /// Description of use look-up (GET RoomBedDescription/Search/{text}).
        /// </summary>
        private void OnRoomBedDescriptionSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<RoomBedDescription>("RoomBedDescription", "Search", SearchResults.Text(args)), args, RoomBedDescriptionSearchResults);
        }
    }
}
