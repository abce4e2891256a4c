namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Gets the type of action to perform on a group.
	/// </summary>
	internal enum ExpansionAction
	{
		/// <summary>
		/// Collapses a group.
		/// </summary>
		Collapse,

		/// <summary>
		/// Expands a group.
		/// </summary>
		Expand,

		/// <summary>
		/// Collapses all groups.
		/// </summary>
		CollapseAll,

		/// <summary>
		/// Expands all groups.
		/// </summary>
		ExpandAll
	}
}
