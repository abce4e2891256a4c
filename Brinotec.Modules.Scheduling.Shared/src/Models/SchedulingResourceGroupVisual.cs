using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A resource group as a resource lists it; two with the same id are the same group.
    /// </summary>
    public class SchedulingResourceGroupVisual : Model<long>
    {
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as SchedulingResourceGroupVisual;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
