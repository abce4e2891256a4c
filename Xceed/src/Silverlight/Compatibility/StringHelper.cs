/*
 * Reports whether a string is null, empty or only whitespace, returning false at the first
 * non-whitespace character.
 */
using System;

namespace Xceed.Silverlight.Compatibility
{
	internal static class StringHelper
	{
		public static bool IsNullOrWhiteSpace( string value )
		{
			if( value != null )
			{
				for( int i = 0; i < value.Length; i++ )
				{
					if( !char.IsWhiteSpace( value[ i ] ) )
					{
						return false;
					}
				}
			} 
			return true;
		}

	}
}
