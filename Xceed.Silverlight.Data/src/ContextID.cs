using System.Diagnostics.CodeAnalysis;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Identifies the operation held by a context.
	/// </summary>
	internal enum ContextID
	{
		/// <summary>
		/// Identify that no operation is contained in the current context.
		/// </summary>
		None = 0x0000,

		/// <summary>
		/// Use to identify the Move operation
		/// </summary>
		Move = 0x0001,

		/// <summary>
		/// Use to identify the Fetch operation
		/// </summary>
		Fetch = 0x0002,

		/// <summary>
		/// Use to identify the MoveAndFetch operation
		/// </summary>
		MoveAndFetch,

		/// <summary>
		/// Use to identify the GetCurrent operation
		/// </summary>
		GetCurrent,

		/// <summary>
		/// Use to identify the GetIndex operation
		/// </summary>
		GetIndex,


		/// <summary>
		/// GetEnumerable is 6, counting up implicitly from Fetch = 2. Inserting a member above
		/// shifts this and later values.
		/// </summary>
		GetEnumerable

	}//enum ContextID
}//namespace Xceed.Silverlight.Data
