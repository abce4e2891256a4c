/*
 * Backs the ADT navigation bar. Six bed-control commands each open a popup child use case, and all
 * are gated by the "CanPerformAdtActions" permission from the action catalog. The view-mode
 * command loads the main ADT view that matches State.CurrentViewMode, and sets filter visibility
 * and whether menu options show. The full-screen command records the flag and adds or removes the
 * filter view. The view-mode command only receives calls once OnAdtStateLoaded has registered it
 * with the shared State command.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Windows.Input;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Modules.Adt.Model;
    using Brinotec.Modules.Adt.Views;

    [Export]
    public class AdtNavigationViewModel : AdtViewModelBase
    {
        private bool canViewAdtMenuOptions;
        private bool isFullScreen;

        public string Text { get; set; }

        public AdtNavigationViewModel()
        {
            this.Text = "ADT Navigation";

            // All six bed-control commands share one predicate, which asks the action catalog each
            // time it is evaluated.
            this.AdmitPatientCommand = new DelegateCommand(
               this.ExecuteAdmitPatientCommand, this.CanExecuteBedControlActionCommand);
            this.TransferWardCommand = new DelegateCommand(
               this.ExecuteTransferWardCommand, this.CanExecuteBedControlActionCommand);
            this.TransferSpecialityCommand = new DelegateCommand(
               this.ExecuteTransferSpecialityCommand, this.CanExecuteBedControlActionCommand);
            this.TransferBedCommand = new DelegateCommand(
               this.ExecuteTransferBedCommand, this.CanExecuteBedControlActionCommand);
            this.TransferProviderCommand = new DelegateCommand(
               this.ExecuteTransferProviderCommand, this.CanExecuteBedControlActionCommand);
            this.DischargePatientCommand = new DelegateCommand(
               this.ExecuteDischargePatientCommand, this.CanExecuteBedControlActionCommand);
            this.ToggleFullScreenCommand = new DelegateCommand<string>(this.ExecuteToggleFullScreenCommand);
            this.AdtViewModeCommand = new DelegateCommand<string>(this.ExecuteAdtViewModeCommand);
            
            // Stays true until Initialize replaces it with the catalog's answer.
            this.CanViewAdtMenuOptions = true;
        }

        #region Overridden Methods
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            this.CanViewAdtMenuOptions = this.ActionCatalog.CanExecute("CanPerformAdtActions", null);
        }
        #endregion

        #region Properties

        public bool CanViewAdtMenuOptions
        {
            get { return this.canViewAdtMenuOptions; }
            set 
            { 
                this.canViewAdtMenuOptions = value;
                this.RaisePropertyChanged(() => this.CanViewAdtMenuOptions);
            }
        }

        public bool IsFullScreen
        {
            get { return this.isFullScreen; }
            set
            {
                this.isFullScreen = value;
                this.RaisePropertyChanged(() => this.IsFullScreen);
            }
        }

        public bool CanViewIncompleteChart
        {
            // Read from the action catalog on every get rather than stored.
            get { return this.ActionCatalog.CanExecute("CanViewModifyIncompleteChart"); }
        }

        public ICommand AdmitPatientCommand { get; private set; }

        public ICommand TransferWardCommand { get; private set; }

        public ICommand TransferSpecialityCommand { get; private set; }

        public ICommand TransferBedCommand { get; private set; }

        public ICommand TransferProviderCommand { get; private set; }

        public ICommand DischargePatientCommand { get; private set; }

        public ICommand AdtViewModeCommand { get; private set; }

        public ICommand ToggleFullScreenCommand { get; private set; }

        #endregion

        #region Private Methods

        private bool CanExecuteBedControlActionCommand()
        {
            return this.ActionCatalog.CanExecute("CanPerformAdtActions", null);
        }

        private void ExecuteAdmitPatientCommand()
        {
            this.PopupUseCaseService.OpenChildUseCase<AdmitPatientView>("AdmitPatientView");
        }

        private void ExecuteTransferWardCommand()
        {
            this.PopupUseCaseService.OpenChildUseCase<TransferWardView>("TransferWardView");
        }

        private void ExecuteTransferSpecialityCommand()
        {
            this.PopupUseCaseService.OpenChildUseCase<TransferSpecialtyView>("TransferSpecialtyView");
        }

        private void ExecuteTransferBedCommand()
        {
            this.PopupUseCaseService.OpenChildUseCase<TransferBedView>("TransferBedView");
        }

        private void ExecuteTransferProviderCommand()
        {
            this.PopupUseCaseService.OpenChildUseCase<TransferProviderView>("TransferProviderView");
        }

        private void ExecuteDischargePatientCommand()
        {
            this.PopupUseCaseService.OpenChildUseCase<DischargePatientView>("DischargePatientView");
        }

        private void ExecuteAdtViewModeCommand(string viewMode)
        {
            // Chooses the view from the shared state's current mode. WardBeds is the only mode
            // that shows the filter. A mode not listed below changes nothing.
            switch (this.State.CurrentViewMode)
            {
                case AdtViewMode.WardBeds:
                    this.State.ShowFilter = true;
                    // Rechecked on every switch, because leaving IncompleteChart would otherwise
                    // keep the menu options hidden.
                    this.CanViewAdtMenuOptions = this.ActionCatalog.CanExecute("CanPerformAdtActions", null);
                    this.AdtRegionManager.RequestNavigate("AdtUseCaseRegion", "AdtBedGridView");
                    break;
                case AdtViewMode.List:
                    this.State.ShowFilter = false;
                    this.CanViewAdtMenuOptions = this.ActionCatalog.CanExecute("CanPerformAdtActions", null);
                    this.AdtRegionManager.RequestNavigate("AdtUseCaseRegion", "AdtListView");
                    break;

                case AdtViewMode.IncompleteChart:
                    this.State.ShowFilter = false;
                    // Menu options are hidden in this mode whatever the user's permissions.
                    this.CanViewAdtMenuOptions = false;
                    this.AdtRegionManager.RequestNavigate("AdtUseCaseRegion", "AdtIncompleteChartView");
                    break;

                case AdtViewMode.ADS:
                    this.State.ShowFilter = false;
                    this.CanViewAdtMenuOptions = this.ActionCatalog.CanExecute("CanPerformAdtActions", null);
                    this.AdtRegionManager.RequestNavigate("AdtUseCaseRegion", "AdmissionAndDischargeDashboardView");
                    break;

                case AdtViewMode.DischargeList:
                    this.State.ShowFilter = false;
                    this.CanViewAdtMenuOptions = this.ActionCatalog.CanExecute("CanPerformAdtActions", null);
                    this.AdtRegionManager.RequestNavigate("AdtUseCaseRegion", "AdtDischargeView");
                    break;
                default:
                    break;
            }
        }

        private void ExecuteToggleFullScreenCommand(string fullscreen)
        {
            // Expects "True" or "False" in any letter case. Other text throws FormatException and
            // null throws ArgumentNullException.
            this.IsFullScreen = bool.Parse(fullscreen);

            // toggle filterview visibility
            foreach (var view in this.AdtRegionManager.Regions["AdtFilterRegion"].Views)
            {
                // Removes only the first view found, then returns at once, so enumeration never
                // continues over the modified collection. Because of this, each call flips whether
                // the filter is present, regardless of the value passed in.
                this.AdtRegionManager.Regions["AdtFilterRegion"].Remove(view);
                return;
            }
            // Reached only when the filter region held no views, so the filter view is loaded
            // back.
            this.AdtRegionManager.RequestNavigate("AdtFilterRegion", "AdtFilterView");
        }

        #endregion

        #region Protected Methods

        protected override void OnAdtStateLoaded()
        {
            // Registered here rather than in the constructor because State and its
            // ViewModeChangedCommand are only available once the ADT state has loaded. After this,
            // view-mode changes raised through State reach ExecuteAdtViewModeCommand.
            this.State.ViewModeChangedCommand.RegisterCommand(this.AdtViewModeCommand);
        }


        #endregion
    }
}
