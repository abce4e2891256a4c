namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies the operating group.
	/// </summary>
	public enum GroupTarget
	{
		/// <summary>
		/// Use this current group.
		/// </summary>
		Current,

		/// <summary>
		/// Use the previous group.
		/// </summary>
		Previous,

		/// <summary>
		/// Use the next group.
		/// </summary>
		Next
	}
}
