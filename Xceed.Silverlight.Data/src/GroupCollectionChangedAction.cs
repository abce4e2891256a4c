namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies the action that caused the collection to change.
	/// </summary>
	internal enum GroupCollectionChangedAction
	{
		/// <summary>
		/// A CollapseAll operation has occured.
		/// </summary>
		CollapseAll,

		/// <summary>
		/// An ExpandAll operation has occured.
		/// </summary>
		ExpandAll,

		/// <summary>
		/// A Collapsed operation has occured.
		/// </summary>
		Collapse,

		/// <summary>
		/// An Expanded operation has occured.
		/// </summary>
		Expand
	}
}
