namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Describes the enumerator's position in relation with the source.
	/// </summary>
	internal enum EnumeratorPosition
	{
		/// <summary>
		/// The enumerator points to an item within the source.
		/// </summary>
		InData,

		/// <summary>
		/// The enumerator is before the first item of the source.
		/// </summary>
		BeforeFirst,

		/// <summary>
		/// The enumerator is after the last item of the source.
		/// </summary>
		AfterLast
	}
}
