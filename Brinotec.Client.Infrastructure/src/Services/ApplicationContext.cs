/*
 * Holds per-application session state (host address, cookies, signed-in user, facility, division,
 * patient flags and session id) in one MEF-shared instance, so every importer reads and writes the
 * same values.
 */
namespace Brinotec.Client.Infrastructure.Services
{
    using System;
    using System.Net;
    using System.ComponentModel.Composition;
    using NLog;
    using Brinotec.Common;
    using Brinotec.Common.Models;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ApplicationContext
    {
        /// <summary>
        /// Written only through the SessionContext setter, which keeps it in step with the logging
        /// context.
        /// </summary>
        private Guid sessionContext;

        public CookieContainer Cookie { get; set; }

        public Uri HostUri { get; set; }

        public Uri BaseUri
        {
            get
            {
                return new Uri(new Uri(this.HostUri, "/").ToString().TrimEnd('/'));
            }
        }

        public string ApplicationName { get; set; }

        public User CurrentUser { get; set; }

        public ConfiguredFacility LoggedInFacility { get; set; }

        public Institution CurrentDivision { get; set; }

        public bool IsPatientInContext { get; set; }

        public Guid SessionContext
        {
            get
            {
                return this.sessionContext;
            }

            set
            {
                this.sessionContext = value;
                // Copied into the NLog global context so every log line carries the current
                // session id.
                GlobalDiagnosticsContext.Set("sessionContext", value.ToString());
            }
        }

        public string PatientId { get; set; }

        /// <summary>
        /// Signed means the current user has a non-empty electronic signature; without a user it is
        /// false.
        /// </summary>
        public bool IsSessionSigned
        {
            get
            {
                if (this.CurrentUser == null)
                {
                    return false;
                }

                return !string.IsNullOrEmpty(this.CurrentUser.ESignature);
            }
        }
    }
}
