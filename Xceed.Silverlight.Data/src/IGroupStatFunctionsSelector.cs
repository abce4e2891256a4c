/*
 * Returns the statistic functions for a given group path.
 */
using System.Collections.Generic;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
	internal interface IGroupStatFunctionsSelector
	{
		IEnumerable<StatFunction> GetStatFunctions( DataPath groupPath );
	}
}
