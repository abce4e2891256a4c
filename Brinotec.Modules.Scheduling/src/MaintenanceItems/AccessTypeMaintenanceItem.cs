using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.Scheduling.MaintenanceItems
{
  /// <summary>
  /// Lists the scheduling access types (AccessTypeMaintenanceItemView) under the Scheduling section of table maintenance, for users
  /// passing the named rule.
  /// </summary>
  public class AccessTypeMaintenanceItem : ITableMaintenanceItem
  {
    public string Name
    {
      get { return "Access Types"; }
    }

    public string NavigationView
    {
      get { return "AccessTypeMaintenanceItemView"; }
    }

    public string Section
    {
      get { return SchedulingModule.TableMaintenanceSection; }
    }

    public string RuleName
    {
      get { return "CanConfigureSchedulingAction"; }
    }
  }
}
