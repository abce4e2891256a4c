namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Describes the action to perform after the Preprocess method has completed.
	/// </summary>
	public enum PreProcessResult : byte
	{
		/// <summary>
		/// The action indicated must be applied to all the items of the source.
		/// </summary>
		TargetAll,

		/// <summary>
		/// The action indicated must be applied to no item of the source.
		/// </summary>
		TargetNone,

		/// <summary>
		/// The action indicated must be applied to some items of the source.
		/// </summary>
		TargetSome
	}
}
