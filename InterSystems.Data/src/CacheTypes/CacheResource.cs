/*
 * Holds fixed English message texts for the Cache type layer as internal constants. They cover
 * overflow, collation, format, null and range errors.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;

namespace InterSystems.Data.CacheTypes
{
	public class CacheResource
	{

		/// <summary>
		/// Internal const strings are inlined by the compiler into each referencing site within
		/// this assembly.
		/// </summary>
		internal const string CacheTypes_ArithOverflowMessage = "Arithmetic Overflow.";
		internal const string CacheTypes_CompareDiffCollationMessage = "Two strings to be compared have different collation.";
		internal const string CacheTypes_ConcatDiffCollationMessage = "Two strings to be concatenated have different collation.";
		internal const string CacheTypes_ConversionOverflowMessage = "Conversion overflows.";
		internal const string CacheTypes_DateTimeOverflowMessage = "CacheDateTime overflow. Must be between 12/31/1840 12:00:00 AM and 12/31/9999 11:59:59 PM.";
		internal const string CacheTypes_TimeOverflowMessage = "CacheTime overflow. Time must be between 12:00:00 AM and 11:59:59 PM.";
		internal const string CacheTypes_DivideByZeroMessage = "Divide by zero error encountered.";
		internal const string CacheTypes_FormatMessage = "The input wasn't in a correct format.";
		internal const string CacheTypes_InvalidArraySizeMessage = "Invalid array size.";
		internal const string CacheTypes_InvalidDateTimeMessage = "Invalid SqlDateTime.";
		internal const string CacheTypes_InvalidFlagMessage = "Invalid flag value.";
		internal const string CacheTypes_InvalidPrecScaleMessage = "Invalid numeric precision/scale.";
		/// <summary>
		/// MessageString and NullString are short labels rather than full sentences.
		/// </summary>
		internal const string CacheTypes_MessageString = "Message";
		internal const string CacheTypes_NullString = "Null";
		internal const string CacheTypes_NullValueMessage = "Data is Null. This method or property cannot be called on Null values.";
		internal const string CacheTypes_NumeToDecOverflowMessage = "Conversion from SqlDecimal to Decimal overflows.";
		internal const string CacheTypes_TruncationMessage = "Numeric arithmetic causes truncation.";
		/// <summary>
		/// The constructor sets no state; every member is a constant reachable without an instance.
		/// </summary>
		public CacheResource()
		{
		}
	}
}
