/*
 * Tells whether a group path has headers or footers, returns them as objects, and lists the
 * exception header and footer paths.
 */
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	internal interface IGroupHeadersFootersSelector
	{
		bool HasHeaders( DataPath dataPath );
		bool HasFooters( DataPath dataPath );
		IEnumerable<object> GetHeaders( DataPath dataPath );
		IEnumerable<object> GetFooters( DataPath dataPath );
		IEnumerable<DataPath> GetExceptionHeaders();
		IEnumerable<DataPath> GetExceptionFooters();
	}
}
