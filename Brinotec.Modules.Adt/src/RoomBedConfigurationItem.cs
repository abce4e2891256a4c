/*
 * Describes the "Room-Beds" configuration entry: its display name, the view name to navigate to,
 * sort position 3, and the same rule name the Wards entry reports.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure;
using Brinotec.Modules.Adt.Shared;
using Microsoft.Practices.Prism.Regions;


namespace Brinotec.Modules.Adt
{
    public class RoomBedConfigurationItem : IConfigurationItem
    {
        private const string navigationView = "RoombedConfigurationView";

        public string Name { get { return "Room-Beds"; } }

        public string NavigationView { get { return navigationView; } }

        public int SortOrder { get { return 3; } }

        public string RuleName { get { return "CanEditWardConfigurationAction"; } }
    }
}
