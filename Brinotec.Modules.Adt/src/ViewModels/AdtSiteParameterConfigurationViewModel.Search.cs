/*
 * Autocomplete handlers of the site parameter screen: both run one hospital location query and
 * pass its results, with the args, to SearchResults.Fill.
 */
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdtSiteParameterConfigurationViewModel
    {
        /// <summary>
        /// Admission request clinic look-up (GET HospitalLocation/Search/{text}).
        /// </summary>
        private void OnClinicSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<HospitalLocation>("HospitalLocation", "Search", SearchResults.Text(args)), args, ClinicSearchResults);
        }

        /// <summary>
        /// Day surgery hospital location look-up (GET HospitalLocation/Search/{text}).
        /// </summary>
        private void OnDaySurgeryClinicSearch(AutoCompleteSearchCommandArgs args)
        {
            // This uses the same query as the clinic look-up; its own collection lets the two
            // boxes list different matches at the same time.
            SearchResults.Fill(DataQueryService.GetDataItems<HospitalLocation>("HospitalLocation", "Search", SearchResults.Text(args)), args, DaySurgeryClinicSearchResults);
        }
    }
}
