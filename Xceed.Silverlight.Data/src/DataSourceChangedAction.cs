using System.Linq;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Describes the action associated with a DataSourceChanged event.
	/// </summary>
	public enum DataSourceChangedAction
	{
		/// <summary>
		/// Items were added to a data source.
		/// </summary>
		Add,

		/// <summary>
		/// An item in a data source was changed.
		/// </summary>
		ItemChanged = 4,

		/// <summary>
		/// Items were removed from a data source.
		/// </summary>
		Remove = 1,

		/// <summary>
		/// An item of a data source was replaced by another item.
		/// </summary>
		Replace = 2,

		/// <summary>
		/// A data source was reinitialized.
		/// </summary>
		Reset = 3,
	}
}
