using System.Diagnostics.CodeAnalysis;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies the operation that causes a Filtering, Grouping or Sorting changed event.
	/// </summary>
	internal enum SourceChangedType
	{
		/// <summary>
		/// A sort operation has occured.
		/// </summary>
		SortingChanged,

		/// <summary>
		/// A group operation has occured.
		/// </summary>
		GroupingChanged,

		/// <summary>
		/// A filter operation has occured.
		/// </summary>
		FilteringChanged
	}
}
