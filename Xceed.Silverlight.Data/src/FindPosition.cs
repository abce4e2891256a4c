namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies the positions to start searching for a text.
	/// </summary>
	public enum FindPosition : byte
	{
		/// <summary>
		/// Identifies the first position of a collection.
		/// </summary>
		First,

		/// <summary>
		/// Identifies the last position of a collection.
		/// </summary>
		Last
	}
}
