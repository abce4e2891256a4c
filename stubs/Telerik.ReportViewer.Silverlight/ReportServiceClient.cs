// Stand-in for Telerik Reporting's Silverlight service client (Telerik.Reporting.Service.SilverlightClient): speaks
// the plain protocol of the stand-in service handler (stubs/Telerik.Reporting.Service/ReportServiceHandler.cs) over
// HTTP POST, and raises its completion events on the caller's synchronization context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Telerik.Reporting.Service.SilverlightClient
{
    /// <summary>The client's channel: holds the cookies (the forms sign-in) sent with each call.</summary>
    public class ReportServiceChannel : IHttpCookieContainerManager
    {
        public CookieContainer CookieContainer { get; set; } = new CookieContainer();

        public T GetProperty<T>() where T : class
        {
            // Any type the channel itself is, such as IHttpCookieContainerManager, gives back the
            // channel, and any other type gives null, whatever the binding. In Silverlight's WCF,
            // a channel offers an IHttpCookieContainerManager only when its binding enables the
            // HTTP cookie container.
            return this as T;
        }
    }

    public class RenderEventArgs : AsyncCompletedEventArgs
    {
        public RenderEventArgs(RenderingResult renderingResult, Exception error)
            : base(error, false, null)
        {
            RenderingResult = renderingResult;
        }

        public RenderingResult RenderingResult { get; }
    }

    public class RenderAndCacheEventArgs : AsyncCompletedEventArgs
    {
        public RenderAndCacheEventArgs(RenderingResult renderingResult, Exception error)
            : base(error, false, null)
        {
            RenderingResult = renderingResult;
        }

        public RenderingResult RenderingResult { get; }
    }

    public class GetPageEventArgs : AsyncCompletedEventArgs
    {
        public GetPageEventArgs(PageInfo pageInfo, Exception error)
            : base(error, false, null)
        {
            PageInfo = pageInfo;
        }

        public PageInfo PageInfo { get; }
    }

    public class ReportServiceClient
    {
        private readonly Uri address;
        private readonly TimeSpan timeout;
        private string[] cachedPages = new string[0];

        public ReportServiceClient(Binding binding, EndpointAddress remoteAddress)
        {
            address = remoteAddress.Uri;
            timeout = binding.SendTimeout;
        }

        public ReportServiceChannel InnerChannel { get; } = new ReportServiceChannel();

        public event EventHandler<RenderEventArgs> RenderCompleted;

        public event EventHandler<RenderAndCacheEventArgs> RenderAndCacheCompleted;

        public event EventHandler<GetPageEventArgs> GetPageCompleted;

        /// <summary>Renders the report (an assembly-qualified type name) to a document such as "PDF".</summary>
        public void RenderAsync(string format, string report, IDictionary<string, object> parameterValues)
        {
            var request = Request("render", report, parameterValues);
            request.Add(new KeyValuePair<string, string>("format", format));
            Run(() =>
                {
                    var result = new RenderingResult();
                    string mimeType;
                    result.DocumentBytes = Post(request, out mimeType);
                    result.MimeType = mimeType;
                    return result;
                },
                message => new RenderingResult { Error = message },
                (result, error) => RenderCompleted?.Invoke(this, new RenderEventArgs(result, error)));
        }

        /// <summary>Reads the report's parameters and renders it as text pages, kept for GetPageAsync; a refused render keeps the parameters.</summary>
        public void RenderAndCacheAsync(string report, IDictionary<string, object> parameterValues)
        {
            var describe = Request("parameters", report, parameterValues);
            var render = Request("render", report, parameterValues);
            render.Add(new KeyValuePair<string, string>("format", "TEXT"));
            string[] pages = null;
            var result = new RenderingResult();
            Run(() =>
                {
                    string mimeType;
                    result.Parameters.AddRange(ReadParameters(Post(describe, out mimeType)));
                    pages = Encoding.UTF8.GetString(Post(render, out mimeType)).Split('\f');
                    result.PageCount = pages.Length;
                    return result;
                },
                message =>
                {
                    result.Error = message;
                    return result;
                },
                (rendered, error) =>
                {
                    cachedPages = pages ?? new string[0];
                    RenderAndCacheCompleted?.Invoke(this, new RenderAndCacheEventArgs(rendered, error));
                });
        }

        /// <summary>Gives a page of the last report rendered by RenderAndCacheAsync.</summary>
        public void GetPageAsync(int pageIndex)
        {
            var pages = cachedPages;
            Run(() => new PageInfo
                      {
                          PageIndex = pageIndex,
                          Text = pageIndex < pages.Length ? pages[pageIndex] : null,
                          Error = pageIndex < pages.Length ? null : "There is no page " + (pageIndex + 1) + "."
                      },
                message => new PageInfo { PageIndex = pageIndex, Error = message },
                (page, error) => GetPageCompleted?.Invoke(this, new GetPageEventArgs(page, error)));
        }

        private static List<KeyValuePair<string, string>> Request(string operation, string report, IDictionary<string, object> parameterValues)
        {
            var request = new List<KeyValuePair<string, string>>
                          {
                              new KeyValuePair<string, string>("op", operation),
                              new KeyValuePair<string, string>("report", report)
                          };
            foreach (var parameter in parameterValues ?? new Dictionary<string, object>())
            {
                var values = parameter.Value is string || !(parameter.Value is IEnumerable)
                                 ? new[] { parameter.Value }
                                 : ((IEnumerable)parameter.Value).Cast<object>();
                foreach (var value in values.Where(v => v != null))
                {
                    var text = value is DateTime
                                   ? ((DateTime)value).ToString("s", CultureInfo.InvariantCulture)
                                   : Convert.ToString(value, CultureInfo.InvariantCulture);
                    request.Add(new KeyValuePair<string, string>("p:" + parameter.Key, text));
                }
            }
            return request;
        }

        /// <summary>Posts the form; a service error comes back as a <see cref="ServiceError"/>.</summary>
        private byte[] Post(IEnumerable<KeyValuePair<string, string>> form, out string mimeType)
        {
            var request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.CookieContainer = InnerChannel.CookieContainer;
            request.Timeout = (int)Math.Min(timeout.TotalMilliseconds, int.MaxValue);
            var body = Encoding.UTF8.GetBytes(string.Join("&", form.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty))));
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    mimeType = response.ContentType;
                    return ReadAll(response);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                using (var response = (HttpWebResponse)e.Response)
                {
                    throw new ServiceError(Encoding.UTF8.GetString(ReadAll(response)));
                }
            }
        }

        private static byte[] ReadAll(WebResponse response)
        {
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static IEnumerable<Parameter> ReadParameters(byte[] xml)
        {
            foreach (var element in XElement.Parse(Encoding.UTF8.GetString(xml)).Elements("parameter"))
            {
                var type = (string)element.Attribute("type");
                var parameter = new Parameter
                                {
                                    Name = (string)element.Attribute("name"),
                                    Text = (string)element.Attribute("text"),
                                    Type = type,
                                    IsVisible = (bool)element.Attribute("visible"),
                                    MultiValue = (bool)element.Attribute("multivalue"),
                                    AllowNull = (bool)element.Attribute("allownull")
                                };
                var values = element.Elements("value").Select(v => Typed(v.Value, type)).ToArray();
                parameter.Value = parameter.MultiValue ? values : values.FirstOrDefault();
                foreach (var available in element.Elements("available"))
                {
                    parameter.AvailableValues.Add(new KeyValuePair<object, string>(
                                                      Typed((string)available.Attribute("value"), type), (string)available.Attribute("label")));
                }
                yield return parameter;
            }
        }

        private static object Typed(string text, string type)
        {
            switch (type)
            {
                case "Boolean": return bool.Parse(text);
                case "Integer": return int.Parse(text, CultureInfo.InvariantCulture);
                case "Float": return double.Parse(text, CultureInfo.InvariantCulture);
                case "DateTime": return DateTime.Parse(text, CultureInfo.InvariantCulture);
                default: return text;
            }
        }

        /// <summary>
        /// Runs the call off the caller's thread and completes on the caller's synchronization context. An error the
        /// service answered with goes into the result (made by <paramref name="failed"/>); others go in the event's Error.
        /// </summary>
        private static void Run<T>(Func<T> work, Func<string, T> failed, Action<T, Exception> completed) where T : class
        {
            var context = SynchronizationContext.Current;
            Task.Run(work).ContinueWith(task =>
                                        {
                                            var error = task.Exception?.GetBaseException();
                                            var result = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
                                            if (error is ServiceError)
                                            {
                                                result = failed(error.Message);
                                                error = null;
                                            }
                                            if (context != null)
                                            {
                                                context.Post(_ => completed(result, error), null);
                                            }
                                            else
                                            {
                                                completed(result, error);
                                            }
                                        });
        }

        private class ServiceError : Exception
        {
            public ServiceError(string message)
                : base(message)
            {
            }
        }
    }
}
