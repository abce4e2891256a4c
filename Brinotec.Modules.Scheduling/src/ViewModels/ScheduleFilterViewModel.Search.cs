/*
 * Runs the clinic autocomplete search. It queries clinics matching the typed text and narrows the
 * query to one page of ten. Items are collected as they arrive, and only when the query completes
 * are they written into ClinicSearchResults, after which the loading flag is cleared.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class ScheduleFilterViewModel
    {
        /// <summary>
        /// Finds the division's clinics by name (GET SchedulingResource/SearchByDivision/{text})
        /// for the user to add to his preferred list.
        /// </summary>
        private void OnClinicSearch(AutoCompleteSearchCommandArgs args)
        {
            IsClinicListLoading = true;
            var pageNumber = args != null ? args.PageNumber : 0;
            var query = DataQueryService.GetDataItems<SchedulingResource>("SchedulingResource", "SearchByDivision", SearchResults.Text(args));
            // Pages hold ten items: page 2 skips 20 and takes the next 10, while page 0 or a
            // missing args takes the first 10.
            var page = pageNumber > 0 ? query.Skip(pageNumber * 10).Take(10) : query.Take(10);

            var found = new List<SchedulingResource>();
            page.Subscribe(found.Add, () =>
                {
                    // Only the first page replaces earlier results; later pages are appended.
                    if (pageNumber <= 0)
                    {
                        ClinicSearchResults.Clear();
                    }

                    ClinicSearchResults.AddRange(found);
                    IsClinicListLoading = false;
                });
        }
    }
}
