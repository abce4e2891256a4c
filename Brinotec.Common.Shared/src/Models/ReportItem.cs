using System.Collections.Generic;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A report the client can run: its title, section, report class, formats and parameters.
    /// </summary>
    public class ReportItem
    {
        public string Name { get; set; }

        public ReportSection Section { get; set; }

        /// <summary>
        /// The assembly-qualified name of the report class.
        /// </summary>
        public string ReportName { get; set; }

        public ReportExportType ExportType { get; set; }

        public ReportParam[] ReportParam { get; set; }

        public List<string> Roles { get; set; }
    }
}
