// Stand-in for Telerik Reporting's report items: the sections, text boxes, panels, tables and subreports that
// Brinotec's report definitions build in InitializeComponent. The renderer in Processing walks them.
using System;
using System.Collections.Generic;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public enum DockingStyle { None, Bottom, Fill }

    public enum PageBreak { None, After }

    /// <summary>A property set from an expression while the report is processed, e.g. ("Visible", "=Count(1) = 0").</summary>
    public class Binding
    {
        public Binding(string path, string expression)
        {
            Path = path;
            Expression = expression;
        }

        public string Path { get; }

        public string Expression { get; }
    }

    public abstract class ReportItemBase
    {
        protected ReportItemBase()
        {
            Visible = true;
        }

        public string Name { get; set; }

        public List<ReportItemBase> Items { get; } = new List<ReportItemBase>();

        public Style Style { get; } = new Style();

        public string StyleName { get; set; }

        public List<FormattingRule> ConditionalFormatting { get; } = new List<FormattingRule>();

        public List<Binding> Bindings { get; } = new List<Binding>();

        public bool Visible { get; set; }

        public bool KeepTogether { get; set; }

        /// <summary>Raised before the item is bound to its data; the sender is the processing item.</summary>
        public event EventHandler ItemDataBinding;

        /// <summary>Raised after the item is bound to its data; the sender is the processing item.</summary>
        public event EventHandler ItemDataBound;

        internal void OnItemDataBinding(object processingItem)
        {
            ItemDataBinding?.Invoke(processingItem, EventArgs.Empty);
        }

        internal void OnItemDataBound(object processingItem)
        {
            ItemDataBound?.Invoke(processingItem, EventArgs.Empty);
        }
    }

    public abstract class ReportItem : ReportItemBase
    {
        public PointU Location { get; set; }

        public SizeU Size { get; set; }

        public DockingStyle Docking { get; set; }
    }

    public abstract class ReportSectionBase : ReportItemBase
    {
        public Unit Height { get; set; }

        public PageBreak PageBreak { get; set; }
    }

    public class DetailSection : ReportSectionBase
    {
    }

    public class PageHeaderSection : ReportSectionBase
    {
    }

    public class PageFooterSection : ReportSectionBase
    {
    }

    public class GroupHeaderSection : ReportSectionBase
    {
    }

    public class GroupFooterSection : ReportSectionBase
    {
    }

    public class TextBox : ReportItem
    {
        /// <summary>Plain text, or an expression starting with "=".</summary>
        public string Value { get; set; }

        /// <summary>A composite format such as "{0:d}" applied to the value.</summary>
        public string Format { get; set; }

        public bool CanGrow { get; set; }
    }

    public class Panel : ReportItem
    {
    }

    public class SubReport : ReportItem
    {
        /// <summary>Parameters handed to the subreport; their values may be expressions over the parent's row.</summary>
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public ReportSource ReportSource { get; set; }
    }

    public class TableBodyColumn
    {
        public TableBodyColumn(Unit width)
        {
            Width = width;
        }

        public Unit Width { get; set; }
    }

    public class TableBodyRow
    {
        public TableBodyRow(Unit height)
        {
            Height = height;
        }

        public Unit Height { get; set; }
    }

    public class TableBody
    {
        private readonly Dictionary<Tuple<int, int>, ReportItem> cells = new Dictionary<Tuple<int, int>, ReportItem>();

        public List<TableBodyColumn> Columns { get; } = new List<TableBodyColumn>();

        public List<TableBodyRow> Rows { get; } = new List<TableBodyRow>();

        public void SetCellContent(int rowIndex, int columnIndex, ReportItem item)
        {
            cells[Tuple.Create(rowIndex, columnIndex)] = item;
        }

        /// <summary>The cell items, row by row, that repeat for each data row of the table.</summary>
        internal IEnumerable<ReportItem> Cells
        {
            get
            {
                var keys = new List<Tuple<int, int>>(cells.Keys);
                keys.Sort();
                foreach (var key in keys)
                {
                    yield return cells[key];
                }
            }
        }
    }

    public class TableGroup
    {
        public string Name { get; set; }

        /// <summary>The header item shown for this group (a column header for column groups).</summary>
        public ReportItem ReportItem { get; set; }

        public List<Grouping> Groupings { get; } = new List<Grouping>();
    }

    public class Table : ReportItem
    {
        public object DataSource { get; set; }

        public TableBody Body { get; } = new TableBody();

        public List<TableGroup> ColumnGroups { get; } = new List<TableGroup>();

        public List<TableGroup> RowGroups { get; } = new List<TableGroup>();

        public bool ColumnHeadersPrintOnEveryPage { get; set; }
    }
}
