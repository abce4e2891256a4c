/*
 * This patient look-up is shared by the ADT popups; because it is protected and virtual, a derived
 * popup can override it.
 */
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdtEditViewModelBase
    {
        /// <summary>
        /// Patient look-up of the ADT popups (GET Patients/Search/{text}).
        /// </summary>
        protected virtual void ExecutePatientSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", SearchResults.Text(args)), args, PatientSearchResults);
        }
    }
}
