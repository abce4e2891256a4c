/*
 * Context-taking counterpart of ICompareHelper, generic over the element type, with a
 * DataSourceContext as the first argument. It has no overload that takes sort descriptions.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IContextualCompareHelper<TElement>
	{
		int Compare( DataSourceContext context, TElement firstItem, TElement secondItem );
		int Compare( DataSourceContext context, TElement item, SourcePosition position );
		int Compare( DataSourceContext context, SourcePosition position, TElement item );
		int Compare( DataSourceContext context, SourcePosition firstPosition, SourcePosition secondPosition );
		int Compare( DataSourceContext context, string propertyPath, object firstValue, object secondValue );
	}
}
