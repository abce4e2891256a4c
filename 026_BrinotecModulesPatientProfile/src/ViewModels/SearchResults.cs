namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Reactive.Linq;

    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Extensions;

    /// <summary>
    /// Fills the result list of an auto-complete box from a server search, ten items a page.
    /// </summary>
    internal static class SearchResults
    {
        /// <summary>
        /// Page 0 or less starts a new search and empties the list; a later page skips ten items
        /// a page. The results replace the list once the query completes.
        /// </summary>
        public static void Fill<T>(IQbservable<T> query, AutoCompleteSearchCommandArgs args, ObservableCollection<T> results)
        {
            if (args.PageNumber <= 0)
            {
                results.Clear();
            }

            var page = query.Take(10);
            if (args.PageNumber > 0)
            {
                page = page.Skip(args.PageNumber * 10);
            }

            var temp = new List<T>();
            page.Subscribe(x => temp.Add(x), () =>
            {
                results.Clear();
                results.AddRange(temp);
            });
        }
    }
}
