namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Describes the action associated with a DataChanged event.
	/// </summary>
	internal enum DataChangedAction
	{
		/// <summary>
		/// Items were added to a data source.
		/// </summary>
		Add,

		/// <summary>
		/// An item in a data source was changed.
		/// </summary>
		ItemChanged,

		/// <summary>
		/// Items were removed from a data source.
		/// </summary>
		Remove,

		/// <summary>
		/// An item of a data source was replaced by another item.
		/// </summary>
		Replace,

		/// <summary>
		/// A data source was reinitialized.
		/// </summary>
		Reset,

		/// <summary>
		/// The wrapper has finished fetching newly arrived items.
		/// </summary>
		ItemsLoaded,

		/// <summary>
		/// The wrapper has finished fetching newly arrived statistics.
		/// </summary>
		StatLoaded
	}
}
