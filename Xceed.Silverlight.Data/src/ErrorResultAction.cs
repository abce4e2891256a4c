namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Describes the action to use when an error occured while executinga data request.
	/// </summary>
	public enum ErrorResultAction : byte
	{
		/// <summary>
		/// The request must be aborted.
		/// </summary>
		Abort,

		/// <summary>
		/// The request must be retried.
		/// </summary>
		Retry
	}
}
