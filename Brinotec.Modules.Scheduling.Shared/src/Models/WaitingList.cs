using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The waiting list of a clinic and its entries.
    /// </summary>
    public class WaitingList : Model<long>
    {
        private IList<WaitingListItem> waitListItems = new List<WaitingListItem>();

        public HospitalLocation Clinic { get; set; }

        public IList<WaitingListItem> WaitListItems
        {
            get { return waitListItems; }
            set { waitListItems = value; }
        }
    }
}
