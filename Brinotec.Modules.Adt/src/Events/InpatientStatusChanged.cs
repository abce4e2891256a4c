/*
 * Defines messages about inpatient changes that are published through the composite event
 * infrastructure. InpatientStatusChanged is filled through its setters, and
 * RoombedActivationChangedEvent fixes its ward, bed and inactive flag when it is constructed.
 * IncompleteChartChanged carries no data, so its type alone is the signal.
 */
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Events
{
  public class InpatientStatusChanged : ICompositeEvent
  {
    public string PatientId { get; set; }
    public long WardLocationId { get; set; }
    public long RoomBedId { get; set; }
    public long AdmissionId { get; set; }
    public bool IsInpatient { get; set; }
  }

  public class RoombedActivationChangedEvent : ICompositeEvent
  {
    public RoombedActivationChangedEvent(long wardId, long roombedId, bool inactive)
    {
      this.WardId = wardId;
      this.RoomBedId = roombedId;
      this.Inactive = inactive;
    }

    public long WardId { get; private set; }
    public long RoomBedId { get; private set; }
    public bool Inactive { get; private set; }
  }

  public class IncompleteChartChanged : ICompositeEvent
  {
  }
}
