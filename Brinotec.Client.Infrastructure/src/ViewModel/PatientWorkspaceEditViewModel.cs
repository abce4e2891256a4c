using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    /// <summary>
    /// ViewModel used for all patient workspace edit view models.
    /// </summary>
    public abstract class PatientWorkspaceEditViewModel : PatientScopedEditViewModel
    {

        #region Overrides

        /// <summary>
        /// Override the action to close the view when division is changed.
        /// We don't want to close the view in this case.
        /// </summary>
        protected PatientWorkspaceEditViewModel()
        {
            // Set in the constructor, before Initialize, so that a division change leaves these
            // views open.
            ShouldCloseOnDivisionChange = false;
        }


        protected string returnUri;

        /// <summary>
        /// Call this when the view is loaded to initialize all relevant state.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Reads the optional "ReturnUri" navigation parameter. It is null when the parameter
            // is absent, and a non-string value would throw on the cast.
            returnUri = navigationContext.Parameters["ReturnUri"];
        }


        /// <summary>
        /// Chooses where Cancel goes. With no return URI it resets the patient workspace, and with
        /// one it goes back to the "Claims" navigation item. Unsaved changes ask for confirmation
        /// first, and declining leaves the view as it is.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {

            if (string.IsNullOrEmpty(returnUri))
            {
                if (IsDirty)
                {
                    ConfirmationRequest.Raise(ConfirmationItem, conf =>
                    {
                        if (conf.Confirmed)
                        {
                            // KeepAlive is cleared before navigating away so the region drops this
                            // view instead of caching it.
                            KeepAlive = false;
                            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                        }
                    });
                    
                }
                else
                {
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
            }
            else
            {
                if (IsDirty)
                {
                    ConfirmationRequest.Raise(ConfirmationItem, conf =>
                    {
                        if (conf.Confirmed)
                        {
                            KeepAlive = false;
                            WorkspaceService.SelectNavigationItem("Claims", true);
                        }
                    });
                }
                else
                {
                    KeepAlive = false;
                    WorkspaceService.SelectNavigationItem("Claims", true);
                }
            }
        }
        #endregion
    }
}
