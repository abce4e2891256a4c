using System;

namespace Brinotec.Common.Messages
{
    /// <summary>
    /// Describes a message for the message help page and the patient audit trail.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageDocAttribute : Attribute
    {
        public MessageDocAttribute(string documentation)
        {
            Documentation = documentation;
        }

        public string Documentation { get; private set; }
    }
}
