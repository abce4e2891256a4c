using System;
using System.Linq;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class AddToWaitingListViewModel
    {
        private void OnPatientSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", SearchResults.Text(args)), args, PatientSearchResults);
        }

        /// <summary>
        /// Asks whether the patient is already on the clinic's waiting list (GET
        /// ClinicWaitingList/{clinic}, entries of the patient not removed from the list).
        /// </summary>
        private void PatientsOnWaitingList(string patientId, string clinicId)
        {
            if (string.IsNullOrEmpty(patientId) || string.IsNullOrEmpty(clinicId))
            {
                IsPatientOnWaitingList = false;
                return;
            }

            DataQueryService.GetDataItems<ClinicWaitingList>("ClinicWaitingList", clinicId)
                .Where(x => x.Patient.ID == patientId && x.DateRemovedFromList == null)
                .ToList()
                .Subscribe(list => IsPatientOnWaitingList = list.Count > 0);
        }
    }
}
