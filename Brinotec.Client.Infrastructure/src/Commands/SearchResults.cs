using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Client.Infrastructure.Commands
{
    /// <summary>
    /// Fills the result lists that the auto-complete boxes show.
    /// </summary>
    public static class SearchResults
    {
        /// <summary>
        /// Ten results a page: page 0 replaces the list, a later page (the box asks for one when it
        /// shows a full page) adds the next ten.
        /// </summary>
        public static void Fill<T>(IQbservable<T> query, AutoCompleteSearchCommandArgs args, ObservableCollection<T> results)
        {
            var pageNumber = args != null ? args.PageNumber : 0;
            var page = pageNumber > 0 ? query.Skip(pageNumber * 10).Take(10) : query.Take(10);

            var temp = new List<T>();
            page.Subscribe(x => temp.Add(x), () =>
            {
                if (pageNumber <= 0)
                {
                    results.Clear();
                }

                results.AddRange(temp);
            });
        }

        /// <summary>
        /// The search text as the server's Search actions read it: "~all" when nothing is typed,
        /// else trimmed, upper-cased and encoded (DataEncoder), e.g. " blue " gives "BLUE".
        /// </summary>
        public static string Text(AutoCompleteSearchCommandArgs args)
        {
            return args == null || string.IsNullOrWhiteSpace(args.SearchText)
                ? "~all"
                : DataEncoder.EncodeParameter(args.SearchText.Trim().ToUpper());
        }
    }
}
