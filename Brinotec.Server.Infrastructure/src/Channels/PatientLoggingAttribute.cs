/*
 * Marks controllers or actions whose patient queries BrinotecActionInvoker tracks.
 */
using System;

namespace Brinotec.Infrastructure.Channels
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class PatientLoggingAttribute : Attribute
    {
    }
}
