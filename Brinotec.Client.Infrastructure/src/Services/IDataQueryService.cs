/*
 * Data reads as observables: the module catalog as XML, reference data lists, and single items or
 * lists, some cached with refresh defaulting to false and minutesInCache to 5. The IQbservable
 * queries stay composable as expression trees.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Xml.Linq;
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IDataQueryService
    {
        IObservable<XElement> GetModuleCatalog();
        IObservable<IList<ReferenceData>> GetReferenceData(string resourceName, string searchText = "~all");
        IObservable<T> GetDataItem<T>(string resourceName, string uniqueId, bool refresh = false, int minutesInCache = 5) where T : class;
        IQbservable<T> GetDataItems<T>(string resourceName, params string[] filters) where T : class;
        /// <summary>
        /// A call with one or two strings binds here, because C# prefers an overload usable without
        /// params expansion; three or more strings, or a string[], reach the filters overload.
        /// </summary>
        IQbservable<T> GetDataItems<T>(string resourceName, string searchText = null) where T : class;
        IObservable<IList<T>> GetCachedDataItems<T>(string resourceName, string searchText = null, bool refresh = false, int minutesInCache = 5) where T : class;
        void RemoveCachedReferenceData(string resourceName);

        IObservable<TResult> GetData<T, TResult>(string resourceName, T searchParams) where T : class where TResult : class;
    }
}
