/*
 * Registers the Patients module in navigation and handles its keyboard shortcuts. It names the
 * view to show and reports a sort order of 1. The imported workspace service supplies the open
 * patient tiles, the selected patient and the edit-mode flag, and the imported popup service opens
 * child views. Tab opens the patient tab selector popup, while digit keys 1 to 6 switch to the
 * open patient tile at that position.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientWorkspace.Views;

namespace Brinotec.Modules.PatientWorkspace
{
    public class PatientNavigationItem : IModuleNavigationItem
    {
        public const string ModuleName = "Patients";
        #region IModuleNavigationItem Members
        public string Name
        {
            get
            {
                return ModuleName;
            }
        }

        public string NavigationView
        {
            get
            {
                // Must match the Export contract name on PatientWorkspaceView.
                return "PatientWorkspaceView";
            }
        }

        public int SortOrder
        {
            get { return 1; }
        } 
        #endregion

        public List<string> SignalRHubs
        {
            get
            {
                // Returns null rather than an empty list.
                return null;
            }
        }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; } 

        [Import]
        public PopupUseCaseService PopupService { get; set; }

        public void HandleShortcutKeys(KeyEventArgs args)
        {
            // The tiles are copied into a list so they can be indexed by position. With no tiles
            // open, every key, Tab included, is ignored.
            var openPatientTiles = PatientWorkspaceService.OpenPatientTiles.ToList();
            if(openPatientTiles.Count <= 0)
            {
                return;
            }

            if (args.Key == Key.Tab)
            {
                // Tab does nothing when no patient is selected or when the workspace is in edit
                // mode.
                if (PatientWorkspaceService.SelectedPatient == null)
                {
                    return;
                }

                if (PatientWorkspaceService.IsPatientWorkspaceInEditMode)
                {
                    return;
                }

                // The contract name passed here must match the Export name on
                // PatientTabSelectorView.
                PopupService.OpenChildUseCase<Views.PatientTabSelectorView>("PatientTabSelectorView");
            }
            else
            {
                // D1 maps to index 0, and so on up to D6 at index 5. Each case checks the count
                // first, so with three tiles open, pressing 5 (index 4) leaves patient null. Any
                // key other than D1 to D6 also leaves it null.
                PatientBanner patient = null;
                switch (args.Key)
                {
                    case Key.D1:
                        if (openPatientTiles.Count > 0)
                        {
                            patient = openPatientTiles[0].Value;
                        }
                        break;
                    case Key.D2:
                        if (openPatientTiles.Count > 1)
                        {
                            patient = openPatientTiles[1].Value;
                        }
                        break;
                    case Key.D3:
                        if (openPatientTiles.Count > 2)
                        {
                            patient = openPatientTiles[2].Value;
                        }
                        break;
                    case Key.D4:
                        if (openPatientTiles.Count > 3)
                        {
                            patient = openPatientTiles[3].Value;
                        }
                        break;
                    case Key.D5:
                        if (openPatientTiles.Count > 4)
                        {
                            patient = openPatientTiles[4].Value;
                        }
                        break;
                    case Key.D6:
                        if (openPatientTiles.Count > 5)
                        {
                            patient = openPatientTiles[5].Value;
                        }
                        break;
                }

                // A null patient means no usable shortcut was pressed, so the workspace is left as
                // it is.
                if (patient != null)
                {
                    PatientWorkspaceService.OpenPatientWorkspace(patient);
                }
            }
        }

        public bool IsVisible { get { return true; } }
    }
}
