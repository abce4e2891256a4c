using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A kind of access block, shown in its R, G, B colour; PreventAccess keeps its blocks out of
    /// the available slots.
    /// </summary>
    public class AccessType : Model<long>, IMasterData
    {
        public string Name { get; set; }

        public bool Inactive { get; set; }

        public int R { get; set; }

        public int G { get; set; }

        public int B { get; set; }

        public bool PreventAccess { get; set; }
    }
}
