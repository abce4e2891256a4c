/*
 * MEF-exported entry for a patient report, holding a settable ObservableCollection of sub-reports
 * that raises CollectionChanged on edits.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure
{
    [InheritedExport]
    public interface IPatientReportItem
    {
        string Name { get; }
        string ReportName { get; }
        ObservableCollection<SubReportItem> SubReportItems { get; set; }
    }
 }
