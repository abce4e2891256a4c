using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// The formats a report may be exported to; Print shows it for printing only.
    /// </summary>
    [Flags]
    public enum ReportExportType
    {
        Pdf = 1,
        PDF = Pdf,
        Excel = 2,
        Xls = Excel,
        Csv = 4,
        Rtf = 8,
        Image = 16,
        Img = Image,
        Tiff = Image,
        Print = 32,
        All = Pdf | Excel | Csv | Rtf | Image
    }
}
