/*
 * Loads the configuration screen in two stages. It first waits for one value from each of seven
 * lookup sources and fills the pick lists from them. Only inside that callback does it fetch the
 * clinic's configuration parameters and pass them to InitializeChildViewModels. Change tracking on
 * the three child view models and on this one starts only after that fetch completes. The
 * principal clinic search fills its own autocomplete list through the shared SearchResults helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class SchedulingConfigurationEditViewModel
    {
        /// <summary>
        /// Loads the lists the tabs choose from (divisions, clinic stop codes, treating
        /// specialties, display increments, service categories, hospital location services,
        /// letter types), then the clinic's configuration (GET ClinicConfigurationParameters/{id}),
        /// and starts tracking changes.
        /// </summary>
        private void LoadClinicConfiguration()
        {
            IsBusy = true;
            var divisions = DataQueryService.GetDataItems<MedicalCenterDivision>("MedicalCenterDivision").Buffered(500);
            var specialties = DataQueryService.GetDataItems<FacilityTreatingSpecialty>("FacilityTreatingSpecialty", "Search", "~all").Buffered(500);
            var letterTypes = DataQueryService.GetDataItems<LetterType>("LetterType").Buffered(500);

            // CombineLatest emits only after every source has produced a value, and Take(1) keeps
            // just that first combination, so later values from a source never rerun this
            // callback. The xlist indices follow the array order: 0 divisions, 1 stop codes, 2
            // specialties, 3 increments, 4 service categories, 5 services, 6 letter types. The
            // casts below require each source to yield a list of that type.
            Observable.CombineLatest(new IObservable<object>[]
                    {
                        divisions, Ref.ClinicStop, specialties, Ref.DisplayIncrementsPerHour, Ref.ClinicServiceCategory, Ref.HospitalLocationService, letterTypes
                    })
                .Take(1)
                .Subscribe(xlist =>
                    {
                        DivisionList = ((IList<MedicalCenterDivision>)xlist[0]).ToList();
                        StopCodeList = ((IList<ReferenceData>)xlist[1]).ToList();
                        FacilityTreatingSpecialtyList = ((IList<FacilityTreatingSpecialty>)xlist[2]).ToList();
                        DisplayIncrementsPerHourList = ((IList<ReferenceData>)xlist[3]).ToList();
                        ClinicServiceCategoryList = ((IList<ReferenceData>)xlist[4]).ToList();
                        Services = ((IList<ReferenceData>)xlist[5]).ToList();
                        // Only letter types whose Code is one of the four listed codes are
                        // offered; all others are dropped.
                        LetterTypes = ((IList<LetterType>)xlist[6]).Where(x => new[] { "N", "A", "C", "P" }.Contains(x.Code)).ToList();
                        // Institutions are taken from the divisions, skipping divisions without
                        // one, and kept once per ID with the first seen winning. For example,
                        // divisions whose institutions have IDs 5, 5 and 7 give two institutions.
                        InstitutionList = DivisionList.Where(x => x.Institution != null).Select(x => x.Institution).GroupBy(x => x.ID).Select(x => x.First()).ToList();

                        // The configuration request is issued only here, so every pick list is
                        // already set when InitializeChildViewModels receives the loaded
                        // parameters.
                        DataQueryService.GetDataItem<SchedulingConfigurationParameters>("ClinicConfigurationParameters", HospitalLocationId, true)
                            .Subscribe(InitializeChildViewModels, () =>
                                {
                                    // Tracking begins only after the loaded configuration has been
                                    // handed to the children, so the loaded values are the
                                    // starting point for change detection.
                                    IsBusy = false;
                                    SchedulingConfigViewModel.BeginTracking();
                                    GeneralConfigViewModel.BeginTracking();
                                    LettersConfigViewModel.BeginTracking();
                                    BeginDirtyTracking();
                                });
                    });
        }

        /// <summary>
        /// Finds clinics by name (GET HospitalLocation/Search/{text}) to choose the principal
        /// clinic from.
        /// </summary>
        private void OnPrincipalClinicSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<HospitalLocation>("HospitalLocation", "Search", SearchResults.Text(args)), args, PrincipalClinicSearchResults);
        }
    }
}
