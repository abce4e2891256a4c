/*
 * An exception whose message is the shared invalid-query text from Strings, with the given detail
 * formatted into it.
 */
using System;

namespace QueryProvider {
    public class InvalidQueryException : Exception {
        private readonly string message;

        public InvalidQueryException(string message) {
            this.message = string.Format(Strings.ClientQueryInvalid, message);
        }

        public override string Message {
            get { return message; }
        }
    }
}
