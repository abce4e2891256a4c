/*
 * The same three members as IGroupHelper, each taking a DataSourceContext first: a group-path
 * test, a group-path lookup and sort-position creation.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IContextualGroupHelper
	{
		bool IsGroupPath( DataSourceContext context, DataPath item );
		DataPath GetGroupPath( DataSourceContext context, DataPath item );
		SortPosition CreateSortPosition( DataSourceContext context, DataPath item, StartPosition startPosition );
	}
}
