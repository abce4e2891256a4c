using System;

namespace Brinotec.Common.Messages
{
    public enum AuditCategory
    {
        Insert,
        Update,
        Delete,
        Query
    }

    /// <summary>
    /// The audit action recorded for a patient message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AuditCategoryAttribute : Attribute
    {
        public AuditCategoryAttribute(AuditCategory category)
        {
            Category = category;
        }

        public AuditCategory Category { get; private set; }
    }
}
