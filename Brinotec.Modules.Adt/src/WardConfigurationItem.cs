/*
 * Describes the "Wards" configuration entry: its display name, the view name to navigate to, sort
 * position 2, which places it ahead of Room-Beds at 3, and its rule name.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure;
using Brinotec.Modules.Adt.Shared;
using Microsoft.Practices.Prism.Regions;


namespace Brinotec.Modules.Adt
{
    public class WardConfigurationItem : IConfigurationItem
    {
        private const string navigationView = "WardConfigurationView";

        public string Name { get { return "Wards"; } }

        public string NavigationView { get { return navigationView; } }

        public int SortOrder { get { return 2; } }

        public string RuleName { get { return "CanEditWardConfigurationAction"; } }
    }
}
