/*
 * Adds nothing to GroupParentDataHelper, so every call reaches the child unchanged.
 */
using System.Windows.Controls;

namespace Xceed.Silverlight.Data
{
	internal sealed class DataSourceDataHelper : GroupParentDataHelper
	{
		internal DataSourceDataHelper( IGroupDataHelper childDataHelper )
			: base( childDataHelper )
		{
		}
	}
}
