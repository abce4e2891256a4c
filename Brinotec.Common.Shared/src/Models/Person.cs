using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A user or provider (a NEW_PERSON row), keyed by its IEN as text.
    /// </summary>
    public class Person
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string NickName { get; set; }

        public string Initial { get; set; }

        public string MailCode { get; set; }

        public bool IsProvider { get; set; }

        public DateTime? InactiveDate { get; set; }

        public Title Title { get; set; }
    }
}
