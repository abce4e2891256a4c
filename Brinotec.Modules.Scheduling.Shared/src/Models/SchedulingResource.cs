using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A scheduling resource (BSDX_RESOURCE) of a hospital location. CombinedId joins the
    /// resource's id and its location's id, as SchedulingResourceParameters.CombinedId does.
    /// </summary>
    public class SchedulingResource : Model<long>
    {
        private IList<SchedulingResourceGroupVisual> schedulingResourceGroups = new List<SchedulingResourceGroupVisual>();

        public string Name { get; set; }

        public HospitalLocation HospitalLocation { get; set; }

        public long TimeScale { get; set; }

        public string CombinedId
        {
            get { return ID + "-" + (HospitalLocation == null ? null : HospitalLocation.ID); }
        }

        public IList<SchedulingResourceGroupVisual> SchedulingResourceGroups
        {
            get { return schedulingResourceGroups; }
            set { schedulingResourceGroups = value; }
        }
    }
}
