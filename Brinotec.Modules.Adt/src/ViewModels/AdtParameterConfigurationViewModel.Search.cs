/*
 * Both autocomplete handlers of the ADT parameter screen send the typed text to the same hospital
 * location search (GET HospitalLocation/Search/{text}). They differ only in the collection
 * SearchResults.Fill writes into, so the clinic and day surgery boxes keep separate results.
 */
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdtParameterConfigurationViewModel
    {
        private void OnClinicSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<HospitalLocation>("HospitalLocation", "Search", SearchResults.Text(args)), args, ClinicSearchResults);
        }

        private void OnDaySurgeryClinicSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<HospitalLocation>("HospitalLocation", "Search", SearchResults.Text(args)), args, DaySurgeryClinicSearchResults);
        }
    }
}
