/*
 * Reads a member by property path from an item under a context; the Try variant returns a bool.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IContextualItemHelper<TElement>
	{
		object GetMemberValue( DataSourceContext context, string propertyPath, TElement item );
		bool TryGetMemberValue( DataSourceContext context, string propertyPath, TElement item, out object value );
	}
}
