// Stand-in for Telerik Reporting's report processing: runs a report definition the way Brinotec's reports
// expect (parameters, ItemDataBinding/ItemDataBound, data sources, groups, tables and subreports) and writes plain
// text lines: the title, the parameters, each data source's rows with their field values, and static text boxes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Telerik.Reporting.Processing
{
    internal class ReportRenderer
    {
        private readonly List<string> lines = new List<string>();

        public IList<string> Lines
        {
            get { return lines; }
        }

        /// <summary>Resolves the declared parameters from the given values, falling back to each default.</summary>
        public static IDictionary<string, ParameterInstance> ResolveParameters(
            Telerik.Reporting.Report definition, IEnumerable<Parameter> given, bool withAvailableValues)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var parameter in given)
            {
                values[parameter.Name] = parameter.Value;
            }
            var resolved = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var result = new Dictionary<string, ParameterInstance>(StringComparer.OrdinalIgnoreCase);
            foreach (var definitionParameter in definition.ReportParameters)
            {
                object value;
                if (!values.TryGetValue(definitionParameter.Name, out value))
                {
                    value = definitionParameter.Value;
                }
                var scope = new ExpressionScope(null, resolved, 0);
                var available = new List<DataRecord>();
                if (definitionParameter.AvailableValues.DataSource != null &&
                    (withAvailableValues || Expression.IsExpression(value)))
                {
                    available = ReadData(definitionParameter.AvailableValues.DataSource, scope);
                }
                value = ConvertParameter(Expression.Evaluate(value, scope.For(null, available)), definitionParameter);
                resolved[definitionParameter.Name] = value;
                var instance = new ParameterInstance(definitionParameter, value);
                foreach (var row in available)
                {
                    var rowScope = scope.For(row, available);
                    var member = Member(definitionParameter.AvailableValues.ValueMember, rowScope);
                    var label = definitionParameter.AvailableValues.DisplayMember == null
                                    ? member
                                    : Member(definitionParameter.AvailableValues.DisplayMember, rowScope);
                    instance.AvailableValues.Add(new KeyValuePair<object, string>(member, ValueConverter.ToText(label)));
                }
                result[definitionParameter.Name] = instance;
            }
            return result;
        }

        /// <summary>Renders a report and, at a deeper indent, its subreports; refuses one whose parameter is null or blank where it may not be.</summary>
        public void Render(Telerik.Reporting.Report definition, IEnumerable<Parameter> given, int depth)
        {
            var parameters = ResolveParameters(definition, given, false);
            var missing = parameters.Values.Where(p => ValueConverter.Items(p.Value).Count == 0
                                                           ? !p.Definition.AllowNull
                                                           : !p.Definition.AllowBlank && ValueConverter.ToText(p.Value).Length == 0)
                                    .Select(p => p.Name)
                                    .ToList();
            if (missing.Count > 0)
            {
                throw new ArgumentException("Missing value for parameter(s): " + string.Join(", ", missing) + ".");
            }
            var processing = new Report(definition, parameters);
            var scope = new ExpressionScope(processing, parameters.ToDictionary(p => p.Key, p => p.Value.Value, StringComparer.OrdinalIgnoreCase), depth);
            var title = definition.Name ?? definition.GetType().Name;
            Write(depth, depth == 0 ? title : "Subreport " + title);
            Write(depth, "Parameters: " + string.Join("; ", parameters.Values.Select(p => p.Name + " = " + ValueConverter.ToText(p.Value))));

            definition.OnItemDataBinding(processing);
            List<DataRecord> rows = null;
            if (definition.DataSource != null)
            {
                rows = Bind(definition.DataSource, scope);
                scope = scope.For(null, rows);
            }
            var sections = definition.Items.OfType<ReportSectionBase>().Where(s => IsVisible(s, scope)).ToList();
            // Of the report's sections, only the page header and the detail section are written
            // here, along with group headers and footers. Report header, report footer and page
            // footer sections are skipped, although Telerik renders them.
            ProcessItems(sections.OfType<PageHeaderSection>(), scope);
            var detail = sections.OfType<DetailSection>().FirstOrDefault();
            if (rows == null)
            {
                ProcessItems(detail == null ? new ReportItemBase[0] : new ReportItemBase[] { detail }, scope);
            }
            else
            {
                ProcessGroups(definition.Groups, 0, rows, detail, scope);
            }
            definition.OnItemDataBound(processing);
        }

        private static object ConvertParameter(object value, ReportParameter parameter)
        {
            Type type;
            switch (parameter.Type)
            {
                case ReportParameterType.Integer: type = typeof(int?); break;
                case ReportParameterType.Float: type = typeof(double?); break;
                case ReportParameterType.Boolean: type = typeof(bool?); break;
                case ReportParameterType.DateTime: type = typeof(DateTime?); break;
                default: type = typeof(string); break;
            }
            try
            {
                if (parameter.MultiValue)
                {
                    return value == null ? null : ValueConverter.Items(value).Select(v => ValueConverter.ChangeType(v, type)).ToArray();
                }
                return ValueConverter.ChangeType(value, type);
            }
            catch (FormatException)
            {
                throw new ArgumentException("'" + ValueConverter.ToText(value) + "' is not a valid " + parameter.Type +
                                            " value for parameter " + parameter.Name + ".");
            }
        }

        private static object Member(string member, ExpressionScope scope)
        {
            if (string.IsNullOrEmpty(member))
            {
                return scope.Row["Item"];
            }
            return Expression.IsExpression(member) ? Expression.Evaluate(member, scope) : scope.Row[member];
        }

        private static List<DataRecord> ReadData(object dataSource, ExpressionScope scope)
        {
            var objectDataSource = dataSource as ObjectDataSource;
            try
            {
                return DataRecord.Read(objectDataSource != null ? objectDataSource.Select(scope) : dataSource);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Reads a data source and lists its row count; a failing source is reported and gives no rows.</summary>
        private List<DataRecord> Bind(object dataSource, ExpressionScope scope)
        {
            var name = (dataSource as ObjectDataSource)?.Name ?? dataSource.GetType().Name;
            try
            {
                var rows = ReadData(dataSource, scope);
                Write(scope.Depth, "Data source " + name + ": " + rows.Count + " row(s)");
                return rows;
            }
            catch (Exception e)
            {
                Trace.TraceError("Report data source {0} failed: {1}", name, e);
                Write(scope.Depth, "Data source " + name + " failed: " + e.Message);
                return new List<DataRecord>();
            }
        }

        private void ProcessGroups(IList<Group> groups, int index, IList<DataRecord> rows, DetailSection detail, ExpressionScope scope)
        {
            if (index == groups.Count)
            {
                foreach (var row in rows)
                {
                    // Each data row is written as one line of its field values, which Telerik does
                    // not do; Telerik shows only the items laid out in the detail section.
                    Write(scope.Depth + 1, row.ToString());
                    if (detail != null)
                    {
                        ProcessItems(detail.Items, scope.For(row, rows));
                    }
                }
                return;
            }
            var group = groups[index];
            var buckets = rows.GroupBy(r => string.Join("\u0001", group.Groupings.Select(g => ValueConverter.ToText(Expression.Evaluate(g.Expression, scope.For(r, rows))))))
                              .Select(g => g.ToList())
                              .ToList();
            foreach (var sorting in group.Sortings.AsEnumerable().Reverse())
            {
                Func<List<DataRecord>, object> key = b => Expression.Evaluate(sorting.Expression, scope.For(b[0], b));
                var comparer = Comparer<object>.Create(Compare);
                buckets = (sorting.Direction == SortDirection.Desc
                               ? buckets.OrderByDescending(key, comparer)
                               : buckets.OrderBy(key, comparer)).ToList();
            }
            foreach (var bucket in buckets)
            {
                if (group.GroupHeader != null)
                {
                    ProcessItems(new ReportItemBase[] { group.GroupHeader }, scope.For(bucket[0], bucket));
                }
                ProcessGroups(groups, index + 1, bucket, detail, scope.For(null, bucket));
                if (group.GroupFooter != null)
                {
                    ProcessItems(new ReportItemBase[] { group.GroupFooter }, scope.For(bucket[bucket.Count - 1], bucket));
                }
            }
        }

        private static int Compare(object left, object right)
        {
            if (left != null && right != null && left.GetType() == right.GetType() && left is IComparable)
            {
                return ((IComparable)left).CompareTo(right);
            }
            return string.Compare(ValueConverter.ToText(left), ValueConverter.ToText(right), StringComparison.Ordinal);
        }

        private void ProcessItems(IEnumerable<ReportItemBase> items, ExpressionScope scope)
        {
            // Items become text lines ordered by their top and then their left position, instead
            // of being drawn at their locations as Telerik renders them.
            var ordered = items.OrderBy(i => (i as ReportItem)?.Location.Y.ToPoints() ?? 0)
                               .ThenBy(i => (i as ReportItem)?.Location.X.ToPoints() ?? 0);
            foreach (var item in ordered)
            {
                if (!IsVisible(item, scope))
                {
                    continue;
                }
                if (item is SubReport)
                {
                    RenderSubReport((SubReport)item, scope);
                }
                else if (item is Telerik.Reporting.Table)
                {
                    ProcessTable((Telerik.Reporting.Table)item, scope);
                }
                else if (item is TextBox)
                {
                    // Row text boxes show fields the row line already lists; static ones are written once.
                    if (scope.Row == null)
                    {
                        WriteTextBox((TextBox)item, scope);
                    }
                }
                else
                {
                    ProcessItems(item.Items, scope);
                }
            }
        }

        private static bool IsVisible(ReportItemBase item, ExpressionScope scope)
        {
            var visible = item.Visible && item.Style.Visible;
            foreach (var binding in item.Bindings.Where(b => b.Path == "Visible" || b.Path == "Style.Visible"))
            {
                try
                {
                    visible &= (bool)ValueConverter.ChangeType(Expression.Evaluate(binding.Expression, scope), typeof(bool));
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Binding {0} of {1} failed: {2}", binding.Expression, item.Name, e.Message);
                }
            }
            return visible;
        }

        private void WriteTextBox(TextBox textBox, ExpressionScope scope)
        {
            if (Expression.UsesPage(textBox.Value))
            {
                return;
            }
            string text;
            try
            {
                var value = Expression.Evaluate(textBox.Value, scope);
                text = !string.IsNullOrEmpty(textBox.Format) && value != null
                           ? string.Format(CultureInfo.InvariantCulture, textBox.Format, value)
                           : ValueConverter.ToText(value);
            }
            catch (Exception e)
            {
                text = "#ERROR: " + (e.GetBaseException().Message);
            }
            if (!string.IsNullOrWhiteSpace(text))
            {
                Write(scope.Depth, text.Trim());
            }
        }

        private void ProcessTable(Telerik.Reporting.Table table, ExpressionScope scope)
        {
            var processing = new Table(scope.Report);
            table.OnItemDataBinding(processing);
            var rows = table.DataSource != null ? Bind(table.DataSource, scope) : scope.Rows;
            if (table.ColumnGroups.Count > 0)
            {
                processing.Rows.Add(new Dictionary<string, object>());
            }
            foreach (var row in rows)
            {
                processing.Rows.Add(row.ToDictionary());
                Write(scope.Depth + 1, row.ToString());
                ProcessItems(table.Body.Cells, scope.For(row, rows));
            }
            table.OnItemDataBound(processing);
        }

        private void RenderSubReport(SubReport subReport, ExpressionScope scope)
        {
            var source = subReport.ReportSource as InstanceReportSource;
            var nested = new ReportRenderer();
            try
            {
                if (source == null || source.ReportDocument == null)
                {
                    throw new InvalidOperationException("it has no report.");
                }
                var values = source.Parameters.Concat(subReport.Parameters)
                                   .Select(p => new Parameter(p.Name, Expression.Evaluate(p.Value, scope)))
                                   .ToList();
                nested.Render(source.ReportDocument, values, scope.Depth + 1);
                lines.AddRange(nested.lines);
            }
            catch (Exception e)
            {
                lines.AddRange(nested.lines);
                Trace.TraceError("Subreport {0} failed: {1}", subReport.Name, e);
                Write(scope.Depth + 1, "Subreport " + subReport.Name + " failed: " + e.GetBaseException().Message);
            }
        }

        private void Write(int depth, string text)
        {
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
            {
                lines.Add(new string(' ', depth * 2) + line);
            }
        }
    }
}
