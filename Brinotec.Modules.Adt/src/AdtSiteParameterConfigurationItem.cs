using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.Adt
{
    /// <summary>
    /// Settings entry for ADT site parameters shown in the site settings area.
    /// </summary>
    public class AdtSiteParameterConfigurationItem : ISiteParameterItem
    {
        #region Public Properties

        /// <summary>
        ///   Gets the name of the navigation item
        /// </summary>
        public string Name
        {
            get { return "ADT Site Parameters"; }
        }

        /// <summary>
        ///   Gets the name of the view to be displayed when navigating to this nav item
        /// </summary>
        public string NavigationView
        {
            // Must match the registered view name exactly, or navigating to this entry finds no
            // view.
            get { return "AdtSiteParameterConfigurationView"; }
        }

        /// <summary>
        ///   Gets the name of the authorization rule to use when determining if this nav item should be visible
        /// </summary>
        public string RuleName
        {
            // An empty rule name means no authorization rule is named for this entry, unlike the
            // workspace tab, which names one.
            get { return ""; }
        }

        #endregion
    }
}
