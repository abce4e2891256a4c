using System;

namespace Brinotec.Infrastructure.Attributes
{
    /// <summary>
    /// Marks a service class whose instances hold no state between calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TransientAttribute : Attribute
    {
    }
}
