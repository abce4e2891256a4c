using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.Scheduling.MaintenanceItems
{
  /// <summary>
  /// Lists the scheduling resource groups (ResourceGroupMaintenanceView) under the Scheduling section of table maintenance, for users
  /// passing the named rule.
  /// </summary>
  public class ResourceGroupMaintenanceItem : ITableMaintenanceItem
  {
    public string Name
    {
      get { return "Resource Groups"; }
    }

    public string NavigationView
    {
      get { return "ResourceGroupMaintenanceView"; }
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
