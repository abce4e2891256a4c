using System.Collections.Generic;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A group of reports and the roles that may see it.
    /// </summary>
    public class ReportSection
    {
        public ReportSection()
        {
            Roles = new List<string>();
        }

        public string Name { get; set; }

        public List<string> Roles { get; set; }
    }
}
