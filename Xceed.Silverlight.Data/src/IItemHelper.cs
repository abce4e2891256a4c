/*
 * Reads member values by property path from a data path, with a Try form.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IItemHelper
	{
		object GetMemberValue( string propertyPath, DataPath item );
		bool TryGetMemberValue( string propertyPath, DataPath item, out object value );
	}
}
