namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientProfile.Models;

    public partial class PatientFlagsEditViewModel
    {
        /// <summary>
        /// Searches the local (category II) flags by name.
        /// </summary>
        private void OnSearchFlag(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<PrfLocalFlag>("LocalFlags", "Search", args.SearchText), args, LocalFlagSearchResults);
        }

        /// <summary>
        /// Searches the people who may approve the assignment.
        /// </summary>
        private void OnSearchPerson(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", args.SearchText), args, PersonSearchResults);
        }
    }
}
