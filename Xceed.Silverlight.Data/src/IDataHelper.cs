/*
 * Gathers the item, compare, convert and edit helpers and adds the current complete sort order.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Silverlight.Data
{
	internal interface IDataHelper : IItemHelper, ICompareHelper, IConvertHelper, IEditHelper
	{
		IEnumerable<SortDescription> GetCurrentCompleteSortOrder();
	}
}
