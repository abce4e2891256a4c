/*
 * The inpatient popups share this attending physician look-up, which passes the typed text's
 * results and the args to SearchResults.Fill for AttendingPhysicianSearchResults.
 */
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdtInpatientEditViewModelBase
    {
        /// <summary>
        /// Attending physician look-up (GET PersonSearch/Search/{text}).
        /// </summary>
        private void ExecuteAttendingPhysicianSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, AttendingPhysicianSearchResults);
        }
    }
}
