/*
 * Carries a named availability configuration: a time scale, the hour the clinic display begins,
 * the resource users and the access blocks. Both list getters return copies, so edits to a
 * returned list are lost. Only the setters or AddAccessBlocks change what is stored.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    public class AvailibilityConfigurationParameters : Model<string> 
    {
        public AvailibilityConfigurationParameters()
        {
            this.accessBlocks = new List<AccessBlock>();
            this.resourceUsers = new List<ResourceUserModel>();
        }

        public string Name { get; set; }
        public long TimeScale { get; set; }
        public int HourClinicDisplayBegins {get; set;}

        private IList<ResourceUserModel> resourceUsers;
        public List<ResourceUserModel> ResourceUsers
        {
            get { return this.resourceUsers.ToList(); }
            set { this.resourceUsers = value; }
        }

        private IList<AccessBlock> accessBlocks;
        public List<AccessBlock> AccessBlocks
        {
            get { return this.accessBlocks.ToList(); }
            set { this.accessBlocks = value; }
        }

        public void AddAccessBlocks(IList<AccessBlock> accessBlocks)
        {
            // Replaces the stored list with the caller's own list, so later changes the caller
            // makes to it show up in AccessBlocks.
            this.accessBlocks = accessBlocks;
        }
    }
}
