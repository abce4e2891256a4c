namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Describes the expansion state of a group.
	/// </summary>
	internal enum GroupState
	{
		/// <summary>
		/// <para>
		/// The group is expanded.
		/// </para>
		/// <para>
		/// "Expanded" means here that all the items that belong directly to a group are visible and accessible(Thus including others group header or footer of a higher sublevel).
		/// </para>
		/// </summary>
		Expanded,

		/// <summary>
		/// The group is collapsed.
		/// </summary>
		Collapsed
	}
}
