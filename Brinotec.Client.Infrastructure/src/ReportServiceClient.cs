/*
 * Builds Telerik report service clients for a Silverlight application and is exported through MEF
 * as the report service client factory. Create chooses a transport-secured or a plain basic HTTP
 * binding from the address scheme and opens the client on that address. When the application runs
 * out of browser, Create also gives the channel the cookie container from the imported
 * ApplicationContext. It then hooks three completion handlers that write service or rendering
 * errors to the console error stream, and the render-and-cache handler also hides the report
 * parameters when the report's rpShowParameters value is false.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;
using Brinotec.Client.Infrastructure.Services;
using Telerik.Reporting.Service;
using Telerik.Reporting.Service.SilverlightClient;
using Telerik.ReportViewer.Silverlight;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// NonShared means each import receives its own factory instance.
    /// </summary>
    [Export(typeof(IReportServiceClientFactory))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportServiceClient : IReportServiceClientFactory
    {
        /// <summary>
        /// MEF must fill this before Create runs out of browser, because that is the only case
        /// where Create reads its Cookie.
        /// </summary>
        [Import]
        public ApplicationContext AppContext { get; set; }

        /// <summary>
        /// remoteAddress must be non-null and absolute, since its Scheme is read. Each call returns
        /// a new client with its own handler subscriptions.
        /// </summary>
        public Telerik.Reporting.Service.SilverlightClient.ReportServiceClient Create(Uri remoteAddress)
        {
            Binding binding;
            // Only the https scheme, in any letter case, takes the secured branch; http or any
            // other scheme gets an unsecured binding. Both branches set the same size limits and
            // 15-minute timeouts.
            if (!remoteAddress.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase))
            {
                // Int32.MaxValue lifts the buffer and message size caps so large rendered pages
                // are not rejected. The cookie container is enabled only out of browser, the same
                // case in which the channel's container is assigned below.
                binding = new BasicHttpBinding
                          {
                              MaxBufferSize = Int32.MaxValue,
                              MaxReceivedMessageSize = Int32.MaxValue,
                              ReceiveTimeout = new TimeSpan(0, 15, 0),
                              SendTimeout = new TimeSpan(0, 15, 0),
                              EnableHttpCookieContainer = Application.Current.IsRunningOutOfBrowser
                          };
            }
            else
            {
                binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport)
                          {
                              MaxBufferSize = Int32.MaxValue,
                              MaxReceivedMessageSize = Int32.MaxValue,
                              ReceiveTimeout = new TimeSpan(0, 15, 0),
                              SendTimeout = new TimeSpan(0, 15, 0),
                              EnableHttpCookieContainer = Application.Current.IsRunningOutOfBrowser
                          };
            }

            EndpointAddress endpointAddress = new EndpointAddress(remoteAddress);
            Telerik.Reporting.Service.SilverlightClient.ReportServiceClient serviceClient =
                new Telerik.Reporting.Service.SilverlightClient.ReportServiceClient(binding, endpointAddress);

            // Lets report calls carry the cookies held in the shared ApplicationContext.
            if (Application.Current.IsRunningOutOfBrowser)
            {
                serviceClient.InnerChannel.GetProperty<IHttpCookieContainerManager>()
                             .CookieContainer = AppContext.Cookie;
            }
            // The handlers are static and keep no state, so many clients can share them.
            serviceClient.GetPageCompleted += OnGetPageCompleted;
            serviceClient.RenderAndCacheCompleted += OnRenderAndCacheCompleted;
            serviceClient.RenderCompleted += OnRenderCompleted;

            return serviceClient;
        }
        private static void OnRenderCompleted(
            object sender, Telerik.Reporting.Service.SilverlightClient.RenderEventArgs e)
        {
            // A service fault is logged and ends the checks; otherwise a rendering error reported
            // inside the result is logged.
            if (e.Error != null)
            {
                System.Console.Error.WriteLine(e.Error.ToString());
                return;
            }
            if (e.RenderingResult.HasError)
            {
                string message = e.RenderingResult.Error;
                System.Console.Error.WriteLine(message);
                return;
            }
        }

        private static void OnRenderAndCacheCompleted(
            object sender, Telerik.Reporting.Service.SilverlightClient.RenderAndCacheEventArgs e)
        {
            if (e.Error != null)
            {
                System.Console.Error.WriteLine(e.Error.ToString());
                return;
            }
            // RenderingResult is null-checked here before HasError and Parameters are read.
            if (e.RenderingResult != null && e.RenderingResult.HasError)
            {
                string message = e.RenderingResult.Error;
                System.Console.Error.WriteLine(message);
                return;
            }
            if (e.RenderingResult != null && e.RenderingResult.Parameters != null)
            {
                //look up the rpShowParameters param
                Parameter prm = e.RenderingResult.Parameters.FirstOrDefault(x => x.Name.Equals("rpShowParameters"));
                // prm is null when no parameter has the exact, case-sensitive name
                // rpShowParameters, and visibility is then left unchanged.
                if (prm != null)
                {
                    // The value is unboxed straight to bool, so the parameter must carry a
                    // boolean.
                    bool parameterVisible = (bool)prm.Value;
                    if (!parameterVisible)
                    {
                        //set all parameters from report viewer to be invisible
                        foreach (Parameter p in e.RenderingResult.Parameters)
                        {
                            // Hides every parameter, including rpShowParameters itself. When the
                            // flag is true, nothing is touched.
                            p.IsVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs either a service fault or an error reported on the page; successful pages need no
        /// handling here.
        /// </summary>
        private static void OnGetPageCompleted(
            object sender, Telerik.Reporting.Service.SilverlightClient.GetPageEventArgs e)
        {
            if (e.Error != null)
            {
                System.Console.Error.WriteLine(e.Error.ToString());
                return;
            }
            if (e.PageInfo.HasError)
            {
                System.Console.Error.WriteLine(e.PageInfo.Error);
                return;
            }
        }
    }
}
