namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Defines the operation performed to return a count value.
	/// </summary>
	internal enum ValueSource
	{
		/// <summary>
		/// The value is an estimation of the real value. No computation was realized to obtain the value. The value might be uncorrect.
		/// </summary>
		ApproximateCalculation = 0,

		/// <summary>
		/// The value was calculated and is really accurate.
		/// </summary>
		Real
	}
}
