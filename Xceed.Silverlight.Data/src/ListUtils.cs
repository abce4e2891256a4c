/*
 * Counts distinct values at each level of a nested grouping over the given field names. The public
 * overload validates its input. The private overload counts the distinct values of one field
 * within the current subset, then recurses into each value's subset for the next field. For
 * example, rows (A=1,B=x), (A=1,B=y) and (A=2,B=x) with fields [A,B] give returnValues [2,3].
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
	internal static class ListUtils
	{
		#region Public Static Methods

		public static void RecurseCountDistinctValues<T>( IList<T> sourceList, IList<string> fieldNames, Func<string, T, object> valueProvider, Int64[] returnValues )
		{
			if (sourceList == null) {
				throw new ArgumentNullException("sourceList");
			}
			if (fieldNames == null) {
				throw new ArgumentNullException("fieldNames");
			}
			if (valueProvider == null) {
				throw new ArgumentNullException("valueProvider");
			}
			if (returnValues == null) {
				throw new ArgumentNullException("returnValues");
			}
			// Each field index writes to the same index of returnValues, so the two lengths must
			// match.
			if (fieldNames.Count != returnValues.Length) {
				throw new ArgumentException("fieldNames count must be equal to returnValues lenght");
			}
			// Without this return, the private overload would index fieldNames[0] on an empty
			// list.
			if (fieldNames.Count == 0) {
				return;
			}
			ListUtils.RecurseCountDistinctValues<T>(0, fieldNames, sourceList, valueProvider, returnValues);
		}

		private static void RecurseCountDistinctValues<T>(Int32 startingIndex, IList<string> fieldNames, IList<T> sourceList, Func<string, T, object> valueProvider, Int64[] returnValues)
		{
			// Distinct uses the default equality of the values returned by valueProvider. This
			// query is deferred, so it is evaluated again by Count and by the foreach.
			IEnumerable<object> enumerable = Enumerable.Distinct<object>(Enumerable.Select<T, object>(sourceList, o => valueProvider.Invoke(fieldNames[startingIndex], o)));
			// Counts are added to the existing entries, so the array must start at zero for a
			// fresh count.
			returnValues[startingIndex] += Enumerable.Count<object>(enumerable);
			if (startingIndex < fieldNames.Count - 1) {
				foreach (object distinctValue in enumerable) {
					// Filters with object.Equals, which matches the equality Distinct uses, so
					// each subset holds exactly the rows sharing that value.
					List<T> list = Enumerable.ToList<T>(Enumerable.Where<T>(sourceList, o => object.Equals(distinctValue, valueProvider.Invoke(fieldNames[startingIndex], o))));
					ListUtils.RecurseCountDistinctValues<T>(startingIndex + 1, fieldNames, list, valueProvider, returnValues);
				}
			}
		}

		#endregion
	}
}
