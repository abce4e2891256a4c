namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Represents the result of a GetNext call.
	/// </summary>
	internal class GetNextResult
	{
		/// <summary>
		/// The default result is a failure with no item, still flagged as inside an inclusive
		/// range.
		/// </summary>
		internal GetNextResult()
			: this( false, null, true )
		{ }

		/// <summary>
		/// A failed result must not carry an item; passing one is treated as an internal error.
		/// </summary>
		internal GetNextResult( bool success, DataPath item, bool isInInclusiveRange ) {

			if( !success && ( item != null ) ) 
				throw new DataInternalException();

			this.Success = success;
			this.Item = item;
			this.IsInInclusiveRange = isInInclusiveRange;
		}

		/// <summary>
		/// Indicates whether the GetNext operation succeeded.
		/// </summary>
		internal bool Success
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the DataPath enumerated by the operation.
		/// </summary>
		internal DataPath Item
		{
			get;
			private set;
		}

		internal bool IsInInclusiveRange
		{
			get;
			private set;
		}
	}
}
