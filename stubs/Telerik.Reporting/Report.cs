// Stand-in for Telerik Reporting's report definition classes: Report, its parameters, groups and report
// sources, as Brinotec's report classes set them up in InitializeComponent.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public class PageSettings
    {
        public bool Landscape { get; set; }

        public MarginsU Margins { get; set; } = new MarginsU();

        public PaperKind PaperKind { get; set; }
    }

    /// <summary>The base of every report class: sections in Items, a data source, groups and parameters.</summary>
    public class Report : ReportItemBase, ISupportInitialize
    {
        /// <summary>An ObjectDataSource, or any list, data table or data adapter.</summary>
        public object DataSource { get; set; }

        public List<Group> Groups { get; } = new List<Group>();

        public ReportParameterCollection ReportParameters { get; } = new ReportParameterCollection();

        public PageSettings PageSettings { get; } = new PageSettings();

        public List<StyleRule> StyleSheet { get; } = new List<StyleRule>();

        public Unit Width { get; set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class ReportParameterCollection : List<ReportParameter>
    {
        /// <summary>The parameter with that name, or null.</summary>
        public ReportParameter this[string name]
        {
            get { return Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public enum ReportParameterType { String, Integer, Float, Boolean, DateTime }

    /// <summary>The values a parameter may take: rows of a data source, read through two field expressions.</summary>
    public class AvailableValues
    {
        public object DataSource { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }
    }

    public class ReportParameter
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public ReportParameterType Type { get; set; }

        /// <summary>The default value: a literal, or an expression starting with "=".</summary>
        public object Value { get; set; }

        public bool AllowBlank { get; set; } = true;

        public bool AllowNull { get; set; }

        public bool AutoRefresh { get; set; }

        public bool MultiValue { get; set; }

        public bool Visible { get; set; }

        public AvailableValues AvailableValues { get; } = new AvailableValues();
    }

    /// <summary>A name and value handed to a report; the value may be an expression starting with "=".</summary>
    public class Parameter
    {
        public Parameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public enum SortDirection { Asc, Desc }

    public class Grouping
    {
        /// <summary>A null expression puts all rows in one group.</summary>
        public Grouping(string expression)
        {
            Expression = expression;
        }

        public string Expression { get; set; }
    }

    public class Sorting
    {
        public Sorting(string expression, SortDirection direction)
        {
            Expression = expression;
            Direction = direction;
        }

        public string Expression { get; set; }

        public SortDirection Direction { get; set; }
    }

    public enum FilterOperator { Equal }

    public class Filter
    {
        public Filter(string expression, FilterOperator @operator, string value)
        {
            Expression = expression;
            Operator = @operator;
            Value = value;
        }

        public string Expression { get; set; }

        public FilterOperator Operator { get; set; }

        public string Value { get; set; }
    }

    public class Group
    {
        public string Name { get; set; }

        public GroupHeaderSection GroupHeader { get; set; }

        public GroupFooterSection GroupFooter { get; set; }

        public List<Grouping> Groupings { get; } = new List<Grouping>();

        public List<Sorting> Sortings { get; } = new List<Sorting>();
    }

    /// <summary>What a subreport or the renderer shows. A report instance converts to an InstanceReportSource.</summary>
    public abstract class ReportSource
    {
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public static implicit operator ReportSource(Report report)
        {
            return report == null ? null : new InstanceReportSource { ReportDocument = report };
        }
    }

    public class InstanceReportSource : ReportSource
    {
        public Report ReportDocument { get; set; }
    }
}
