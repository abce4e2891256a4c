namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies the origin of the source update.
	/// </summary>
	internal enum OperationCompletedAction
	{
		/// <summary>
		/// The update was produced by a request for items.
		/// </summary>
		Items,

		/// <summary>
		/// The update was produced by a request for statistics.
		/// </summary>
		StatResult
	}
}
