/*
 * Serves the family editor's three employer autocomplete boxes, for father, mother and spouse.
 * Each handler runs the same employer search with the text typed so far. It passes the query, the
 * search arguments and its own result collection to SearchResults.Fill, so the target collection
 * is the only thing that differs between them.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Common.Models;

    public sealed partial class FamilyEditViewModel
    {
        private void OnFatherEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Employer>("Employer", "Search", args.SearchText), args, FatherEmployerSearchResults);
        }

        private void OnMotherEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Employer>("Employer", "Search", args.SearchText), args, MotherEmployerSearchResults);
        }

        private void OnSpouseEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Employer>("Employer", "Search", args.SearchText), args, SpouseEmployerSearchResults);
        }
    }
}
