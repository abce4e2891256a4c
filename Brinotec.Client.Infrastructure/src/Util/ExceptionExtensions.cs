/*
 * Flattens an exception chain into one string: the private iterator walks from the given exception
 * through each InnerException, and CompleteMessage appends every message followed by -->, so an
 * exception with one inner gives "A-->B-->".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Brinotec.Client.Infrastructure.Util
{
    public static class ExceptionExtensions
    {
        static IEnumerable<Exception> InnerExceptions(this Exception exception)
        {
            Exception e = exception;
            while (e != null)
            {
                yield return e;
                e = e.InnerException;
            }
        }

        public static string CompleteMessage(this Exception exception)
        {
            return new StringBuilder().Append(string.Concat(InnerExceptions(exception).Select(e => e.Message + "-->"))).ToString();
        }
    }
}
