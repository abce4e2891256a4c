/*
 * Autocomplete search for other tribes: queries Tribe items with the typed text and fills
 * TribeList through SearchResults.Fill, passing the command arguments along.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Modules.PatientProfile.Models;

    public sealed partial class AddOtherTribeViewModel
    {
        private void ExecuteOtherTribeSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Tribe>("Tribe", "Search", args.SearchText), args, TribeList);
        }
    }
}
