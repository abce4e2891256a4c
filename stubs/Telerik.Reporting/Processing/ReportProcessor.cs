// Stand-in for Telerik Reporting's ReportProcessor: renders a report source to a document. The stand-in knows
// two formats: "PDF" (a plain PDF of the processed lines) and "TEXT" (the same pages as UTF-8 text, separated by
// form feeds, which the stand-in report viewer shows).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Telerik.Reporting.Processing
{
    public class RenderingResult
    {
        public byte[] DocumentBytes { get; internal set; }

        public string MimeType { get; internal set; }

        public string Extension { get; internal set; }

        public string DocumentName { get; internal set; }
    }

    public class ReportProcessor
    {
        private const int LinesPerPage = 62;
        private const int CharactersPerLine = 100;

        /// <summary>
        /// deviceInfo is never read here, while Telerik passes it to the rendering extension; any
        /// format other than PDF or TEXT throws NotSupportedException.
        /// </summary>
        public RenderingResult RenderReport(string format, ReportSource reportSource, Hashtable deviceInfo)
        {
            // Only an InstanceReportSource works in this stub; any other report source fails this
            // cast with an InvalidCastException, though Telerik accepts those sources.
            var report = ((InstanceReportSource)reportSource).ReportDocument;
            var renderer = new ReportRenderer();
            renderer.Render(report, reportSource.Parameters, 0);
            var name = report.Name ?? report.GetType().Name;
            var pages = Paginate(renderer.Lines, name);
            var result = new RenderingResult { DocumentName = name };
            switch ((format ?? string.Empty).ToUpperInvariant())
            {
                case "PDF":
                    result.DocumentBytes = WritePdf(pages);
                    result.MimeType = "application/pdf";
                    result.Extension = "pdf";
                    break;
                case "TEXT":
                    result.DocumentBytes = Encoding.UTF8.GetBytes(string.Join("\f", pages.Select(p => string.Join("\n", p))));
                    result.MimeType = "text/plain; charset=utf-8";
                    result.Extension = "txt";
                    break;
                default:
                    throw new NotSupportedException("The stand-in renderer writes PDF and TEXT only, not " + format + ".");
            }
            return result;
        }

        /// <summary>The declared parameters of a report source, with their values and available values.</summary>
        internal IList<ParameterInstance> GetParameters(ReportSource reportSource)
        {
            var report = ((InstanceReportSource)reportSource).ReportDocument;
            return ReportRenderer.ResolveParameters(report, reportSource.Parameters, true).Values.ToList();
        }

        private static List<List<string>> Paginate(IEnumerable<string> lines, string name)
        {
            var wrapped = new List<string>();
            foreach (var line in lines)
            {
                var rest = new string(line.Select(c => c < ' ' ? ' ' : c).ToArray()).TrimEnd();
                var indent = new string(' ', Math.Min(rest.Length - rest.TrimStart().Length + 2, 40));
                while (rest.Length > CharactersPerLine)
                {
                    wrapped.Add(rest.Substring(0, CharactersPerLine));
                    rest = indent + rest.Substring(CharactersPerLine);
                }
                wrapped.Add(rest);
            }
            var pages = new List<List<string>>();
            for (var i = 0; i == 0 || i < wrapped.Count; i += LinesPerPage)
            {
                pages.Add(wrapped.Skip(i).Take(LinesPerPage).ToList());
            }
            var stamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            for (var i = 0; i < pages.Count; i++)
            {
                // Each page gets a blank line and then a line with the name, page number, page
                // count and time stamp; Telerik adds no such footer on its own.
                pages[i].Add(string.Empty);
                pages[i].Add(name + " - page " + (i + 1) + " of " + pages.Count + " - " + stamp);
            }
            return pages;
        }

        /// <summary>A minimal PDF 1.4: Courier 9 pt text lines, one content stream per Letter page.</summary>
        private static byte[] WritePdf(List<List<string>> pages)
        {
            var stream = new MemoryStream();
            var offsets = new List<long>();
            Action<string> write = text =>
                                   {
                                       var bytes = text.Select(c => c < 256 ? (byte)c : (byte)'?').ToArray();
                                       stream.Write(bytes, 0, bytes.Length);
                                   };
            Action<string> obj = body =>
                                 {
                                     offsets.Add(stream.Position);
                                     write(offsets.Count + " 0 obj\n" + body + "\nendobj\n");
                                 };
            write("%PDF-1.4\n");
            var kids = string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R"));
            obj("<< /Type /Catalog /Pages 2 0 R >>");
            obj("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            obj("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            for (var i = 0; i < pages.Count; i++)
            {
                obj("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " +
                    (5 + 2 * i) + " 0 R >>");
                var content = new StringBuilder("BT /F1 9 Tf 11 TL 36 750 Td\n");
                foreach (var line in pages[i])
                {
                    content.Append('(')
                           .Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)"))
                           .Append(") Tj T*\n");
                }
                content.Append("ET");
                obj("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            var xref = stream.Position;
            write("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                write(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
            }
            write("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return stream.ToArray();
        }
    }
}
