/*
 * Answers the employer autocomplete: the typed text runs the Employer Search query, and
 * SearchResults.Fill gets that query, the args and EmployerSearchResults.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Common.Models;

    public sealed partial class PersonalDetailEditViewModel
    {
        private void OnEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Employer>("Employer", "Search", args.SearchText), args, EmployerSearchResults);
        }
    }
}
