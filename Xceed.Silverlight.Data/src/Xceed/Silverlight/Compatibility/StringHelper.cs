/*
 * IsNullOrWhiteSpace returns true for null, for "" and for all-whitespace strings. It returns
 * false at the first non-whitespace character, so " a" gives false.
 */
using System;

namespace Xceed.Silverlight.Compatibility
{
	internal static class StringHelper
	{
		public static bool IsNullOrWhiteSpace(string value)
		{
			if (value != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					if (!char.IsWhiteSpace(value[i]))
						return false;
				}
			}

			return true;
		}
	}
}
