// Stand-in for Telerik Reporting's Telerik.Reporting.Processing items: the processed report and table handed to
// ItemDataBinding / ItemDataBound handlers, and the parameter values they read.
using System.Collections.Generic;

namespace Telerik.Reporting.Processing
{
    /// <summary>A report parameter's value in one rendering.</summary>
    public class ParameterInstance
    {
        internal ParameterInstance(ReportParameter definition, object value)
        {
            Definition = definition;
            Name = definition.Name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        internal ReportParameter Definition { get; }

        /// <summary>Value and label of each available value; filled when asked for.</summary>
        internal List<KeyValuePair<object, string>> AvailableValues { get; } = new List<KeyValuePair<object, string>>();
    }

    /// <summary>A report being processed: the sender of the report's ItemDataBinding and ItemDataBound events.</summary>
    public class Report
    {
        internal Report(Telerik.Reporting.Report definition, IDictionary<string, ParameterInstance> parameters)
        {
            Parameters = parameters;
        }

        /// <summary>The parameter values by name (case-insensitive).</summary>
        public IDictionary<string, ParameterInstance> Parameters { get; }
    }

    /// <summary>A table being processed: the sender of the table's ItemDataBinding and ItemDataBound events.</summary>
    public class Table
    {
        internal Table(Report report)
        {
            Report = report;
        }

        public Report Report { get; }

        /// <summary>The header row (when the table has column headers) and one row of fields per data row.</summary>
        public IList<IDictionary<string, object>> Rows { get; } = new List<IDictionary<string, object>>();
    }
}
