/*
 * Supplies the ward transfer's treating-specialty auto-complete box with matching admitting
 * specialties.
 */
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class TransferWardViewModel
    {
        /// <summary>
        /// Admitting treating specialties only (GET FacilityTreatingSpecialty/SearchADT/{text}).
        /// </summary>
        private void ExecuteFacilityTreatingSpecialtiesSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            // Queries the SearchADT lookup with the box's text and fills
            // FacilityTreatingSpecialties with the hits.
            SearchResults.Fill(DataQueryService.GetDataItems<FacilityTreatingSpecialty>("FacilityTreatingSpecialty", "SearchADT", SearchResults.Text(args)), args, FacilityTreatingSpecialties);
        }
    }
}
