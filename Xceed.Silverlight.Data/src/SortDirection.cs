namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Defines the supported sort direction
	/// </summary>
	public enum SortDirection
	{
		/// <summary>
		/// No sort direction specified
		/// </summary>
		None,

		/// <summary>
		/// Sorted in an ascending order
		/// </summary>
		Ascending,

		/// <summary>
		/// Sorted in a descending order
		/// </summary>
		Descending

	}//enum SortDirection

}//namespace Xceed.Silverlight.Data
