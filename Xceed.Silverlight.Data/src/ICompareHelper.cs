/*
 * Compares data paths and source positions in all four pairings. It can also compare two paths
 * under an explicit list of sort descriptions, or two values of the property named by a path.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Silverlight.Data
{
	internal interface ICompareHelper
	{
		int Compare( DataPath firstItem, DataPath secondItem );
		int Compare( DataPath item, SourcePosition position );
		int Compare( SourcePosition position, DataPath item );
		int Compare( SourcePosition firstPosition, SourcePosition secondPosition );
		int Compare( IList<SortDescription> sortDescriptions, DataPath firstItem, DataPath secondItem );
		int Compare( string propertyPath, object firstValue, object secondValue );
	}
}
