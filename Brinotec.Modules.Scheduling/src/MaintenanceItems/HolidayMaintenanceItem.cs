using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.Scheduling.MaintenanceItems
{
  /// <summary>
  /// Lists the scheduling holidays (SchedulingHolidayConfigurationView) under the Scheduling section of table maintenance, for users
  /// passing the named rule.
  /// </summary>
  public class HolidayMaintenanceItem : ITableMaintenanceItem
  {
    public string Name
    {
      get { return "Holidays"; }
    }

    public string NavigationView
    {
      get { return "SchedulingHolidayConfigurationView"; }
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
