using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class RoombedWardConfigurationViewModel
    {
        /// <summary>
        /// Room-bed look-up for adding a bed to the ward (GET RoomBed/Search/{text}).
        /// </summary>
        private void OnRoomBedSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<RoomBed>("RoomBed", "Search", SearchResults.Text(args)), args, RoombedSearchResults);
        }
    }
}
