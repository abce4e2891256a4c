/*
 * Plain data holder naming a sub-report and its report type.
 */
namespace Brinotec.Client.Infrastructure
{
    public class SubReportItem
    {
        public string Name { get; set; }

        public string ReportType { get; set; }

        public string ReportName { get; set; }
    }
}
