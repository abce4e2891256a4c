/*
 * Declares Info, Debug and Error logging; one Info overload takes format arguments, one Error
 * overload an exception.
 */
using System;

namespace Brinotec.Infrastructure
{
    public interface ILogger
    {
        void Info(String message);
        void Info(String message, params object[] args);
        void Debug(String message);
        void Error(String message);
        void Error(String message, Exception exception);
    }
}
