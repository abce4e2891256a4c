/*
 * Serves the languages editor's three autocomplete boxes: language, other language and preferred
 * language. All three run the same language search with the typed text. Each passes the query, the
 * search arguments and its own result collection to SearchResults.Fill, so a change to the search
 * must be made in each handler to reach all three boxes.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Modules.PatientProfile.Models;

    public sealed partial class LanguagesEditViewModel
    {
        private void OnLanguageSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Languages>("Language", "Search", args.SearchText), args, LanguageSearchResults);
        }

        private void OnOtherLanguageSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Languages>("Language", "Search", args.SearchText), args, OtherLanguageSearchResults);
        }

        private void OnPreferredLanguageSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Languages>("Language", "Search", args.SearchText), args, PreferredLanguageSearchResults);
        }
    }
}
