using System;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// A Navigation control view model.
    /// </summary>
    public abstract class NavigationControlViewModel : NavigationAwareViewModel, IConfirmNavigationRequest
    {
        #region Constructors and Destructors

        /// <summary>
        /// Derived classes supply ConfirmNavigationRequest. Prism waits for the callback before
        /// leaving, and passing false cancels the navigation.
        /// </summary>
        protected NavigationControlViewModel()
        {
        }

        #endregion

        #region Implemented Interfaces

        #region IConfirmNavigationRequest

        /// <summary>
        /// called when the view model prepares for navigation.
        /// </summary>
        /// <param name="navigationContext">
        /// The NavigationContext
        /// </param>
        /// <param name="continuationCallback">
        /// The Action callback
        /// </param>
        public abstract void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);

        #endregion

        #endregion
    }
}
