/*
 * DataPath conversions; the deep pair converts from an arbitrary object and back to object.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal interface IConvertHelper
	{
		DataPath Convert( DataPath value );
		DataPath ConvertBack( DataPath value );
		DataPath DeepConvert( object value );
		object DeepConvertBack( DataPath value );
	}
}
