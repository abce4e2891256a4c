using System.ComponentModel.Composition;
using System.Reactive.Linq;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using NavigationContext = Microsoft.Practices.Prism.Regions.NavigationContext;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a fresh instance, with its own imported State, for each export
    /// request.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AdtViewModel : NavigationControlViewModel
    {
        /// <summary>
        ///     Gets or sets the AdtRegionManager.
        /// </summary>
        public IRegionManager AdtRegionManager { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [Import]
        public AdtStateViewModel State { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The same "ADT" text is passed to SelectNavigationItem below, so the two should be
            // kept equal.
            return "ADT";
        }

        /// <summary>
        /// Determines whether this instance is navigation target for the specified navigation context.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>
        ///   <c>true</c> if this instance is navigation target for the specified navigation context; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses an existing instance for any navigation request rather
            // than creating another view.
            return true;
        }

        /// <summary>
        /// Confirms the navigation request.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <param name="continuationCallback">The continuation callback.</param>
        public override void ConfirmNavigationRequest(NavigationContext navigationContext, System.Action<bool> continuationCallback)
        {
            // Navigation away is never vetoed, and no prompt is shown first.
            continuationCallback(true);
        }

        /// <summary>
        /// Called when the implementer has been navigated to.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The base call runs first, then the workspace highlights the "ADT" navigation item.
            // The false argument is passed through as it stands.
            WorkspaceService.SelectNavigationItem("ADT", false);
        }

        /// <summary>
        ///     Performs any setup after the view model instance is loaded, and before the view is loaded.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The region manager comes from the navigation context, so the child regions below are
            // resolved in this view's scope. This must be set before the three RequestNavigate
            // calls.
            AdtRegionManager = navigationContext.RegionManager;
            
            // Request navigation to the filter
            AdtRegionManager.RequestNavigate("AdtFilterRegion", "AdtFilterView");

            // Set the toolbar
            AdtRegionManager.RequestNavigate("AdtToolBarRegion", "AdtNavigationView");

            // Set the default use case dashboard
            AdtRegionManager.RequestNavigate("AdtUseCaseRegion", "AdmissionAndDischargeDashboardView");
            
        }
    }
}
