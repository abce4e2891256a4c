using System;
using System.Windows;

namespace Brinotec.Client
{
    /// <summary>
    /// The client program. It is started with the host's address (first argument, else the BRINOTEC_URL
    /// setting, e.g. http://127.0.0.1:55480/) and shows the shell with the login view.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var address = e.Args.Length > 0 ? e.Args[0] : Environment.GetEnvironmentVariable("BRINOTEC_URL");
            if (string.IsNullOrEmpty(address))
            {
                throw new InvalidOperationException("Start the client with the host's address, or set BRINOTEC_URL.");
            }

            var hostUri = new Uri(address, UriKind.Absolute);

            // The report viewers turn this address into the host's ReportService1.svc.
            this.Host.Source = new Uri(hostUri, "ClientBin/Brinotec.Client.xap");

            new Bootstrapper(hostUri).Run();
        }
    }
}
