using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// Fills the result lists of the ADT auto-complete boxes.
    /// </summary>
    internal static class SearchResults
    {
        /// <summary>
        /// Ten results a page. The box asks for the first page with page number -1 (or 0), which
        /// replaces the list; a later page adds the next ten, e.g. page 2 skips 20.
        /// </summary>
        public static void Fill<T>(IQbservable<T> query, AutoCompleteSearchCommandArgs args, ObservableCollection<T> results)
        {
            var page = args != null ? args.PageNumber : 0;
            var paged = page > 0 ? query.Skip(page * 10).Take(10) : query.Take(10);

            // Gathered first, so the bound list changes once when the page has arrived.
            var temp = new List<T>();
            paged.Subscribe(x => temp.Add(x), () =>
            {
                if (page <= 0)
                {
                    results.Clear();
                }

                results.AddRange(temp);
            });
        }

        /// <summary>
        /// The box sends the typed text already encoded, and "~all" for "??"; nothing typed is "~all".
        /// </summary>
        public static string Text(AutoCompleteSearchCommandArgs args)
        {
            return args == null || string.IsNullOrWhiteSpace(args.SearchText) ? "~all" : args.SearchText;
        }
    }
}
