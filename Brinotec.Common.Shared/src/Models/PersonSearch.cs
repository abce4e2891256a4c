/*
 * A flat search result for a person: identifiers, names and codes, an IsProvider flag, an optional
 * InactiveDate, a Title and a ServiceSection.
 */
using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A person found by a provider search, with his service section.
    /// </summary>
    public class PersonSearch
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string NickName { get; set; }

        public string Initial { get; set; }

        public string MailCode { get; set; }

        public string Code { get; set; }

        public string GarralinLocalCode { get; set; }

        public string GarralinAdcIndex { get; set; }

        public string Dea { get; set; }

        public string Va { get; set; }

        public string Ssn { get; set; }

        public string Npi { get; set; }

        public bool IsProvider { get; set; }

        /// <summary>
        /// Nullable, so a person without a value here stays distinct from any real date.
        /// </summary>
        public DateTime? InactiveDate { get; set; }

        public Title Title { get; set; }

        public ServiceSection ServiceSection { get; set; }
    }
}
