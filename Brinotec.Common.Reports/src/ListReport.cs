using System;
using System.Collections.Generic;
using System.Data;
using Brinotec.Infrastructure.Core;
using InterSystems.Data.CacheClient;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Common.Reports
{
    /// <summary>
    /// The plain layout of the modules' list reports: the facility and the report name at the top of the page, then
    /// one detail row of text boxes per data row. The facility name comes from the static FacilityName(facilityId) of
    /// the module's report functions (functions); the rows come from a data method that Bind hands the report
    /// parameters to.
    /// </summary>
    public abstract class ListReport : Report
    {
        private readonly ObjectDataSource dataSource;

        protected ListReport(Type functions, string name, Type dataType, string dataMember, params string[] fields)
        {
            Name = name;
            dataSource = new ObjectDataSource { Name = dataMember + "DS", DataSource = dataType, DataMember = dataMember };
            DataSource = dataSource;

            var pageHeader = new PageHeaderSection { Name = "pageHeaderSection1", Height = Unit.Inch(0.5) };
            pageHeader.Items.Add(NewTextBox("facilityTextBox", "= " + functions.FullName + ".FacilityName(Parameters.rpFacilityId.Value)", 0, 0, 7.5));
            pageHeader.Items.Add(NewTextBox("reportNameTextBox", "= Parameters.rpReportName.Value", 0, 0.25, 7.5));
            var detail = new DetailSection { Name = "detail", Height = Unit.Inch(0.2) };
            var width = 7.5 / Math.Max(1, fields.Length);
            for (var i = 0; i < fields.Length; i++)
            {
                detail.Items.Add(NewTextBox(fields[i] + "TextBox", "= Fields." + fields[i], i * width, 0, width));
            }
            Items.AddRange(new ReportItemBase[] { pageHeader, detail });

            AddParameter("rpFacilityId", ReportParameterType.String, "");
            AddParameter("rpUserId", ReportParameterType.String, "");
            AddParameter("rpReportName", ReportParameterType.String, name);
        }

        /// <summary>
        /// Declares a report parameter; the visible ones are asked of the user.
        /// </summary>
        protected ReportParameter AddParameter(string name, ReportParameterType type, object value, bool visible = false)
        {
            var parameter = new ReportParameter { Name = name, Text = name, Type = type, Value = value, Visible = visible, AllowNull = true };
            ReportParameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Hands a value (a literal, or an expression such as "= Parameters.rpFacilityId.Value") to an argument of the
        /// data method.
        /// </summary>
        protected void Bind(string argument, Type type, object value)
        {
            dataSource.Parameters.Add(new ObjectDataSourceParameter(argument, type, value));
        }

        /// <summary>
        /// The "?" markers for the items of a multi-value parameter, their values added to the list in the same order;
        /// "null" when there are none, so that "in (null)" matches no row.
        /// </summary>
        protected static string Markers(IList<object> values, object items)
        {
            var markers = new List<string>();
            foreach (var item in items as object[] ?? new[] { items })
            {
                if (item != null)
                {
                    values.Add(item.ToString());
                    markers.Add("?");
                }
            }
            return markers.Count == 0 ? "null" : string.Join(",", markers);
        }

        /// <summary>
        /// The adapter the report fills with the rows of the query, its "?" markers bound to the values in order; the
        /// unit of work (the module's ReportsContainerProvider gives it) is closed once the adapter is made.
        /// </summary>
        public static IDataAdapter Select(ReportUnitOfWork unitOfWork, string query, IList<object> values)
        {
            using (unitOfWork)
            {
                var command = new CacheCommand(query, unitOfWork.StartSession());
                for (var i = 0; i < values.Count; i++)
                {
                    command.Parameters.Add(new CacheParameter { ParameterName = "p" + i, Value = values[i] ?? DBNull.Value });
                }
                return new CacheDataAdapter(command);
            }
        }

        public static TextBox NewTextBox(string name, string value, double left, double top, double width)
        {
            return new TextBox
            {
                Name = name,
                Value = value,
                CanGrow = true,
                Location = new PointU(Unit.Inch(left), Unit.Inch(top)),
                Size = new SizeU(Unit.Inch(width), Unit.Inch(0.2))
            };
        }
    }
}
