/*
 * Autocomplete handlers of the admit screen: each sends the typed text to a server query and hands
 * the results, the args and the collection to fill to SearchResults.Fill.
 */
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdmitPatientViewModel
    {
        /// <summary>
        /// The attending and admitting provider look-ups run the same PersonSearch query and differ
        /// only in the target collection, so each box keeps its own list.
        /// </summary>
        private void ExecuteAttendingPhysicianSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, AttendingPhysicianSearchResults);
        }

        private void ExecuteAdmittingProviderSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, AdmittingProviderSearchResults);
        }

        /// <summary>
        /// Admitting treating specialties only (GET FacilityTreatingSpecialty/SearchADT/{text}).
        /// </summary>
        private void ExecuteFacilityTreatingSpecialtiesSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<FacilityTreatingSpecialty>("FacilityTreatingSpecialty", "SearchADT", SearchResults.Text(args)), args, FacilityTreatingSpecialties);
        }
    }
}
