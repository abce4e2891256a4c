/*
 * Holds the per-request server, facility, user, roles and client session read by the channels and
 * the unit of work; Initialize sets them together.
 */
using System.Collections.Generic;

namespace Brinotec.Infrastructure.Core
{
    public class RequestContext
    {       
        public string Server
        {
            get; set;
        }

        public long? User
        {
            get; set;
        } 

        public string Facility
        {
            get; 
            set;
        }

        public string PatientId { get; set; }

        public IList<string> Roles;

        public string ClientSessionId { get; set; }

        public bool IsInRole(string role)
        {
            return Roles.Contains(role);
        }

        public void Initialize(string server, string facility, long? user = null, IEnumerable<string> role = null, string sessionId = null)
        {
            Server = server;
            Facility = facility;
            User = user;
            // A null role list keeps the previous Roles, which start null, so IsInRole needs an
            // earlier Initialize that passed roles.
            if (role != null) Roles = new List<string>(role);
            ClientSessionId = sessionId;
        }
    }
}
