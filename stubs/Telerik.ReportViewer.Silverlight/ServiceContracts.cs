// Stand-in for Telerik Reporting's service data types on the client (Telerik.Reporting.Service namespace): the
// export extensions the view models list, and the results the stand-in ReportServiceClient hands back.
using System.Collections.Generic;

namespace Telerik.Reporting.Service
{
    /// <summary>An export format offered by the viewer: Name is the format key, LocalizedName the label shown.</summary>
    public class ExtensionInfo
    {
        public string Name { get; set; }

        public string LocalizedName { get; set; }
    }

    /// <summary>A report parameter as the service describes it, with its current value.</summary>
    public class Parameter
    {
        public string Name { get; set; }

        public string Text { get; set; }

        /// <summary>String, Integer, Float, Boolean or DateTime; Value holds the matching .NET type.</summary>
        public string Type { get; set; }

        /// <summary>The value; an object[] for a multi-value parameter.</summary>
        public object Value { get; set; }

        public bool IsVisible { get; set; }

        public bool MultiValue { get; set; }

        public bool AllowNull { get; set; }

        /// <summary>Value and label of each value the parameter may take.</summary>
        public List<KeyValuePair<object, string>> AvailableValues { get; } = new List<KeyValuePair<object, string>>();
    }

    public class RenderingResult
    {
        /// <summary>The service's error message; null when rendering worked.</summary>
        public string Error { get; set; }

        public bool HasError
        {
            get { return Error != null; }
        }

        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public int PageCount { get; set; }

        public byte[] DocumentBytes { get; set; }

        public string MimeType { get; set; }

        public string DocumentName { get; set; }
    }

    /// <summary>One page of a rendered and cached report, as text.</summary>
    public class PageInfo
    {
        public int PageIndex { get; set; }

        public string Text { get; set; }

        public string Error { get; set; }

        public bool HasError
        {
            get { return Error != null; }
        }
    }
}
