/*
 * Context-free form of IContextualGroupHelper for group-path checks and sort positions.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IGroupHelper
	{
		bool IsGroupPath( DataPath item );
		DataPath GetGroupPath( DataPath item );
		SortPosition CreateSortPosition( DataPath item, StartPosition startPosition );
	}
}
