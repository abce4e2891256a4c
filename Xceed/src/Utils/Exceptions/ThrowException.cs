/*
 * Throws standard exception types for argument and license errors through shared static helpers,
 * and the private constructor keeps the class from being instantiated. License errors surface as a
 * SystemException carrying the message.
 */
using System;

namespace Xceed.Utils.Exceptions
{
	internal class ThrowException
	{
		private ThrowException()
		{
		}

		public static void ThrowArgumentException( string message, string paramName, Exception innerExcept )
		{
			throw new ArgumentException( message, innerExcept );
		}

		public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
		{
			throw new ArgumentOutOfRangeException( paramName, message );
		}

		public static void ThrowLicenseException( Type type, object instance, string message )
		{
			throw new SystemException( message );
		}
	}
}
