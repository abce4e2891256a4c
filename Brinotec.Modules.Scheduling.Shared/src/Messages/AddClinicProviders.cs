/*
 * Message carrying one clinic id and a list of providers to add to it.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Adding multiple new Providers to Clinic")]
    public class AddClinicProviders
        : IMessage
    {
        public AddClinicProviders()
        {
            _clinicProviders = new List<AddClinicProvider>();
        }
        //
        // Message Id
        //
        public string MessageId { get; set; }

        //
        // New Providers will be provisioned on this Clinic.  
        //
        public string ClinicId { get; set; }

        private IList<AddClinicProvider> _clinicProviders;
        public List<AddClinicProvider> ClinicProviders
        {
            // Returns a fresh copy on each read, so adding to the result leaves the message
            // unchanged.
            get { return _clinicProviders.ToList(); }
            // Keeps the given list itself; null makes later reads throw.
            set { _clinicProviders = value; }
        }
    }
}
