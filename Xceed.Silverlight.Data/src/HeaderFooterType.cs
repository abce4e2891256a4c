namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies if a header or a footer section is wanted.
	/// </summary>
	public enum HeaderFooterType
	{
		/// <summary>
		/// A header section.
		/// </summary>
		Header,

		/// <summary>
		/// A footer section.
		/// </summary>
		Footer
	}
}
