/*
 * Builds a popup for choosing a tab in the selected patient's workspace. Initialize reads the
 * views of the patient's workspace region and wraps each one as a NavigationTab. It names each tab
 * from the matching IPatientWorkspaceItem and adds sub-tabs from that item's sub-region. A
 * one-shot timer then preselects the active view, or the first tab. Enter activates the chosen tab
 * and sub-tab in their regions and closes the popup, and Escape only closes it. Both need
 * Initialize to have set the region fields first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    /// <summary>
    /// Only SelectedSubTab raises change notification. The other properties are set while the tab
    /// list is being built, before it is published.
    /// </summary>
    public class NavigationTab : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private SubTab selectedSubTab;
        public string Name { get; set; }
        public object View { get; set; }

        public string SubRegion { get; set; }
        public List<SubTab> SubTabs { get; set; }
        public SubTab SelectedSubTab
        {
            get
            {
                return selectedSubTab;
            }
            set
            {
                selectedSubTab = value;
                RaisePropertyChanged(() => SelectedSubTab);
            }
        }
    }

    public class SubTab
    {
        public string Name { get; set; }
        public object View { get; set; }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientTabSelectorViewModel : PopupViewModel
    {
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        /// <summary>
        /// Receives every exported IPatientWorkspaceItem; these supply the tab names and
        /// sub-regions.
        /// </summary>
        [ImportMany]
        public List<IPatientWorkspaceItem> PatientWorkspaceItems { get; set; }

        private List<NavigationTab> navigationTabs;
        private NavigationTab selectedTab;

        public List<NavigationTab> NavigationTabs
        {
            get
            {
                return navigationTabs;
            }
            set
            {
                navigationTabs = value;
                RaisePropertyChanged(() => NavigationTabs);
            }
        }

        public NavigationTab SelectedTab
        {
            get
            {
                return selectedTab;
            }
            set
            {
                selectedTab = value;
                RaisePropertyChanged(() => SelectedTab);
            }
        }

        public PatientTabSelectorViewModel()
        {
            this.KeyDownCommand = new DelegateCommand<KeyEventArgs>(args => ExecuteKeyDownCommand(args));
        }

        private IRegionManager PatientWorkspaceRegionManager;
        private IRegion PatientWorkspaceRegion;
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);

            // The region manager is specific to each patient, so SelectedPatient must already be
            // set when the popup opens.
            PatientWorkspaceRegionManager = PatientWorkspaceService.GetPatientRegionManager(PatientWorkspaceService.SelectedPatient.ID);
            PatientWorkspaceRegion = PatientWorkspaceRegionManager.Regions["PatientWorkspaceRegion"];
            List<NavigationTab> navTabs = PatientWorkspaceRegion.Views.ToList().Select(x => new NavigationTab() { View = x }).ToList();
            foreach (NavigationTab navigationTab in navTabs)
            {
                // A view matches an item when the view's ToString text ends with the item's
                // NavigationView, and the first such item wins. A view with no match still appears
                // as a tab, but its Name and SubRegion stay null.
                IPatientWorkspaceItem patientWorkspaceItem = PatientWorkspaceItems.FirstOrDefault(x => navigationTab.View.ToString().EndsWith(x.NavigationView));
                if (patientWorkspaceItem != null)
                {
                    navigationTab.Name = patientWorkspaceItem.Name;
                    navigationTab.SubRegion = patientWorkspaceItem.SubNavigationRegion;
                    // Reset to null so that tabs without a sub-region report no sub-tabs.
                    navigationTab.SubTabs = null;
                    if (!string.IsNullOrEmpty(navigationTab.SubRegion))
                    {
                        var subviews = PatientWorkspaceRegionManager.Regions[navigationTab.SubRegion].Views.ToList();
                        // Each sub-tab's name is the ToString text of its view's DataContext. The
                        // cast and the call assume every sub-view is a FrameworkElement with a
                        // DataContext.
                        navigationTab.SubTabs = subviews.Select(y => new SubTab() { View = y, Name = ((FrameworkElement)y).DataContext.ToString() }).ToList();
                        if (navigationTab.SubTabs != null && navigationTab.SubTabs.Count > 0)
                        {
                            // Preselects the first sub-tab, so Enter on a fresh popup activates
                            // that sub-view.
                            navigationTab.SelectedSubTab = navigationTab.SubTabs[0];
                        }
                    }
                }
            }
            // The finished list is assigned through the property so that one change notification
            // publishes every tab.
            NavigationTabs = navTabs;
            //* We are doing this to allow enough time when loading the page. Otherwise just get the first item
            DispatcherTimer timer = new DispatcherTimer();
            // Stopping at the first tick makes the selection run once, 100 ms after Initialize.
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                object active = PatientWorkspaceRegion.ActiveViews.FirstOrDefault();
                if (active == null)
                {
                    // If the region has no views, SelectedTab stays null and Enter just closes the
                    // popup.
                    if (NavigationTabs.Count > 0)
                    {
                        SelectedTab = NavigationTabs[0];
                    }
                }
                else
                {
                    //* When it comes back, try to reselect the last selected tab
                    SelectedTab = NavigationTabs.First(x => x.View == active);
                }
            };
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Start();
        }

        public ICommand KeyDownCommand { get; set; }
        private void ExecuteKeyDownCommand(KeyEventArgs args)
        {
            // Any key other than Enter or Escape is ignored.
            if (args.Key == Key.Enter)
            {
                ExecuteModuleSelection();
            }
            if (args.Key == Key.Escape)
            {
                ExecuteCancel();
            }
        }

        /// <summary>
        /// The popup closes whether or not a tab was selected.
        /// </summary>
        public void ExecuteModuleSelection()
        {
            if (SelectedTab != null)
            {
                PatientWorkspaceRegion.Activate(SelectedTab.View);
                if (SelectedTab.SelectedSubTab != null)
                {
                    // The sub-view is activated in the selected tab's own sub-region, which is
                    // looked up by name through the same patient region manager.
                    PatientWorkspaceRegionManager.Regions[SelectedTab.SubRegion].Activate(SelectedTab.SelectedSubTab.View);
                }
            }
            PopupUseCaseService.CloseChildUseCase(this);
        }

        public void ExecuteCancel()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }
    }
}
