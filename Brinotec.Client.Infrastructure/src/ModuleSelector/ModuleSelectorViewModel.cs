/*
 * Popup view model that lets the user pick one module navigation item from a list passed in at
 * initialization. Initialize stores the list and preselects its first entry. Key presses routed
 * through KeyDownCommand then navigate to the selected item and close the popup on Enter, or only
 * close it on Escape. Both exits pass this instance to PopupUseCaseService.CloseChildUseCase.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Client.Infrastructure.ModuleSelector
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ModuleSelectorViewModel : PopupViewModel
    {
        private List<IModuleNavigationItem> navigationItems;
        private IModuleNavigationItem selectedModule;        

        public ModuleSelectorViewModel()
        {
            KeyDownCommand = new DelegateCommand<System.Windows.Input.KeyEventArgs>(ExecuteKeyDownCommand);
        }

        private void ExecuteKeyDownCommand(System.Windows.Input.KeyEventArgs args)
        {
            // Keys other than Enter and Escape are ignored, and the event is not marked handled
            // here.
            if (args.Key == Key.Enter)
            {
                ExecuteModuleSelection();
            }
            if (args.Key == Key.Escape)
            {
                ExecuteCancel();
            }
        }
                
        public List<IModuleNavigationItem> NavigationItems
        {
            get { return navigationItems; }
            set
            {
                navigationItems = value;
                RaisePropertyChanged(() => NavigationItems); 
            }
        }

        public IModuleNavigationItem SelectedModule
        {
            get { return selectedModule; }
            set
            {
                selectedModule = value;
                RaisePropertyChanged(() => SelectedModule);
            }
        }

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);            

            // args[0] must be a List<IModuleNavigationItem>. For any other type the as cast gives
            // null and the next line throws NullReferenceException; an empty list throws
            // ArgumentOutOfRangeException there.
            NavigationItems = args[0] as List<IModuleNavigationItem>;            
            SelectedModule = NavigationItems[0];
        }

        #region Commands

        public ICommand KeyDownCommand { get; set; }
        
        public void ExecuteModuleSelection()
        {
            // Navigation is requested before the popup closes, and this throws if SelectedModule
            // has been set to null.
            WorkspaceService.SelectNavigationItem(SelectedModule.Name, true);
            PopupUseCaseService.CloseChildUseCase(this);
        }

        public void ExecuteCancel()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }

        #endregion
    }
}
