// Stand-in for the Telerik Reporting WCF service (ReportService1.svc): a plain ASP.NET handler with a small
// protocol of its own, spoken by the stand-in ReportServiceClient in Telerik.ReportViewer.Silverlight.
//
// Request: GET or POST (form-encoded) to the mapped path, with
//   op      = "parameters" or "render"
//   report  = the report's assembly-qualified type name (a Telerik.Reporting.Report in the application's bin)
//   format  = "PDF" (default) or "TEXT"            (render only)
//   p:NAME  = a parameter value; repeated for the values of a multi-value parameter
// Response: render -> the document bytes with its MIME type; parameters -> XML
//   <parameters><parameter name= text= type= visible= multivalue= allownull=><value>..</value>
//   <available value=".." label=".."/></parameter></parameters>
// Errors: 404 for an unknown report type, 500 with the error message as text/plain.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Xml.Linq;
using Telerik.Reporting.Processing;

namespace Telerik.Reporting.Service
{
    public class ReportServiceHandler : IHttpHandler
    {
        private const string ParameterPrefix = "p:";

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var request = new NameValueCollection(context.Request.QueryString) { context.Request.Form };
            var response = context.Response;
            var reportName = request["report"];
            var type = string.IsNullOrEmpty(reportName)
                           ? null
                           : Type.GetType(reportName, false) ?? BuildManager.GetType(reportName, false);
            if (type == null || !typeof(Report).IsAssignableFrom(type))
            {
                Fail(response, 404, "Unknown report type '" + reportName + "'.");
                return;
            }
            try
            {
                var source = new InstanceReportSource { ReportDocument = (Report)Activator.CreateInstance(type) };
                foreach (var key in request.AllKeys.Where(k => k != null && k.StartsWith(ParameterPrefix)))
                {
                    var values = request.GetValues(key);
                    source.Parameters.Add(new Parameter(key.Substring(ParameterPrefix.Length),
                                                        values.Length == 1 ? (object)values[0] : values.Cast<object>().ToArray()));
                }
                if (request["op"] == "parameters")
                {
                    response.ContentType = "text/xml";
                    response.Write(Describe(new ReportProcessor().GetParameters(source)).ToString());
                    return;
                }
                var result = new ReportProcessor().RenderReport(request["format"] ?? "PDF", source, null);
                response.ContentType = result.MimeType;
                response.AddHeader("Content-Disposition", "inline; filename=\"" + result.DocumentName + "." + result.Extension + "\"");
                response.BinaryWrite(result.DocumentBytes);
            }
            catch (Exception e)
            {
                var error = e is TargetInvocationException ? e.InnerException : e;
                Trace.TraceError("Report {0} failed: {1}", reportName, error);
                Fail(response, 500, error.Message);
            }
        }

        private static XElement Describe(IEnumerable<ParameterInstance> parameters)
        {
            return new XElement(
                "parameters",
                parameters.Select(p => new XElement(
                                      "parameter",
                                      new XAttribute("name", p.Name),
                                      new XAttribute("text", p.Definition.Text ?? p.Name),
                                      new XAttribute("type", p.Definition.Type),
                                      new XAttribute("visible", p.Definition.Visible),
                                      new XAttribute("multivalue", p.Definition.MultiValue),
                                      new XAttribute("allownull", p.Definition.AllowNull),
                                      Values(p.Value).Select(v => new XElement("value", v)),
                                      p.AvailableValues.Select(a => new XElement(
                                                                   "available",
                                                                   new XAttribute("value", Values(a.Key).FirstOrDefault() ?? string.Empty),
                                                                   new XAttribute("label", a.Value))))));
        }

        private static IEnumerable<string> Values(object value)
        {
            var values = value == null ? new object[0] : value is string || !(value is System.Collections.IEnumerable) ? new[] { value } : ((System.Collections.IEnumerable)value).Cast<object>();
            return values.Where(v => v != null)
                         .Select(v => v is DateTime ? ((DateTime)v).ToString("s", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        private static void Fail(HttpResponse response, int status, string message)
        {
            response.StatusCode = status;
            response.ContentType = "text/plain";
            response.Write(message);
        }
    }
}
