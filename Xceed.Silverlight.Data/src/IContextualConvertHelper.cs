/*
 * Context-taking conversions between source and result element types, plus a deep pair that
 * converts from a plain object and back to one.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal interface IContextualConvertHelper<TSourceElement, TResultElement>
	{
		TResultElement Convert( DataSourceContext context, TSourceElement value );
		TSourceElement ConvertBack( DataSourceContext context, TResultElement value );
		TResultElement DeepConvert( DataSourceContext context, object value );
		object DeepConvertBack( DataSourceContext context, TResultElement value );
	}
}
