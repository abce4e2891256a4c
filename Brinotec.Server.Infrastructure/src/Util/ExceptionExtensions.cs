/*
 * Flattens an exception and its inner-exception chain into one string: each message is followed by
 * "-->", so an outer "A" wrapping "B" gives "A-->B-->".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Brinotec.Infrastructure.Util
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Yields the exception itself first, then each inner one; a null start yields nothing, so
        /// CompleteMessage returns an empty string.
        /// </summary>
        private static IEnumerable<Exception> InnerExceptions(this Exception exception)
        {
            var ex = exception;

            while (ex != null)
            {
                yield return ex;
                ex = ex.InnerException;
            }
        }

        public static string CompleteMessage(this Exception exception)
        {
            return string.Concat(exception.InnerExceptions().Select(e=> e.Message+"-->"));
        }
    }
}
