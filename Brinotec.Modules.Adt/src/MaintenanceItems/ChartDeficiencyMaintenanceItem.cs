/*
 * Describes one fixed table maintenance entry by returning constant strings: its display name, the
 * view name to navigate to, the section name ADT and the rule name tied to it.
 */
using Brinotec.Client.Infrastructure;
using System.ComponentModel.Composition;

namespace Brinotec.Modules.Adt.MaintenanceItems
{
  public class ChartDeficiencyMaintenanceItem : ITableMaintenanceItem
  {
    public string Name
    {
      get { return "Chart Deficiency"; }
    }

    public string NavigationView
    {
      get { return "ChartDeficiencyMaintenanceItemView"; }
    }

    public string Section
    {
      get { return "ADT"; }
    }

    public string RuleName
    {
      get { return "CanViewSupervisorReports"; }
    }
  }
}
