namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// Represents an admin configuration item.
    /// </summary>
    public class AdminConfigurationItem : IConfigurationItem
    {
        /// <summary>
        /// Name, sort order and rule name are all constants, so every instance describes the same
        /// Admin entry.
        /// </summary>
        private const string navigationView = "AdminConfigurationView";
        /// <summary>
        /// Gets the common configuration item Name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return "Admin"; }
        }

        /// <summary>
        /// Gets the navigation view to be rendered in the Navigation Region.
        /// </summary>
        /// <value>The navigation view.</value>
        public string NavigationView
        {
            get { return navigationView; }
        }

        /// <summary>
        /// Gets the sorting order for the Configuration Item.
        /// </summary>
        /// <value>The order.</value>
        public int SortOrder
        {
            // Fixed at 6. Where this lands among other items depends only on their SortOrder
            // values.
            get { return 6; }
        }

        /// <summary>
        /// Gets the roles that define if a user or item is active..
        /// </summary>
        /// <value>The roles.</value>
        public string RuleName
        {
            get { return "CanViewAdminScreen"; }
        }
    }
}
