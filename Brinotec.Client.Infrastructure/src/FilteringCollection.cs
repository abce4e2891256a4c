/*
 * Specialisations of AdaptingCollection. One filters lazy exports with a predicate; the other
 * fixes the metadata type to a string-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Client.Infrastructure
{
	public class FilteringCollection<T, M> : AdaptingCollection<T, M>
	{
		/// <summary>
		/// The filter becomes an adaptor that applies Where to the sequence of lazy items.
		/// </summary>
		public FilteringCollection(Func<Lazy<T, M>, bool> filter)
			: base(e => e.Where(filter))
		{}
	}

	public class AdaptingCollection<T> : AdaptingCollection<T, IDictionary<string, object>>
	{
		public AdaptingCollection(Func<IEnumerable<Lazy<T, IDictionary<string, object>>>, IEnumerable<Lazy<T, IDictionary<string, object>>>> adaptor)
			: base(adaptor)
		{}
	}
}
