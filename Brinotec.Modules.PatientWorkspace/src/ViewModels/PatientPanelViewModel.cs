/*
 * Builds and drives one patient's workspace panel. Initialize registers the patient's region
 * manager, adds the permitted tabs, checks the face-sheet rule and starts a query for handout
 * types. When that query returns, the PwhTypes setter rebuilds the handout entry's sub-menu inside
 * the imported report list. The print commands turn a clicked menu item into a query string and
 * open the shared report view with it. Record-check events for the same patient update the error
 * and warning counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Microsoft.Practices.Prism.Regions;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    /// <summary>
    /// NonShared gives every import its own instance, so each open patient has a separate panel
    /// with its own counts and report menu.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientPanelViewModel : PatientScopedViewModel
    {
        /// <summary>
        /// Both counts stay at 0 until a record-check event for this patient arrives.
        /// </summary>
        private int errorCount;
        private int warningCount;
        private bool canViewFaceSheet;
        /// <summary>
        /// Null until the handout type query in Initialize delivers its list.
        /// </summary>
        private List<PwhType> pwhTypes;

        /// <summary>
        /// The face sheet stays hidden until Initialize has checked the rule for this patient.
        /// </summary>
        public PatientPanelViewModel()
        {
            this.PrintPatientProfileReportCommand = new DelegateCommand<RadRoutedEventArgs>(ExecutePrintPatientProfileReportCommand);
            this.PrintFaceSheetCommand = new DelegateCommand<RadRoutedEventArgs>(ExecutePrintFaceSheetCommand);
            CanViewFaceSheet = false;
        }

        /// <summary>
        /// The panel is the patient's workspace: its scoped region manager holds the patient's tabs, one per
        /// workspace item the user's rules allow, in SortOrder.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            this.EventAggregator.Subscribe<PatientRecordCheckStatusLoadedEvent>(OnWarningsChanged);
            // The patient's region manager is registered before any workspace item is added for
            // the same patient id.
            this.PatientWorkspaceService.AddPatientRegionManager(this.PatientId, this.PatientRegionManager);
            // Example: items with Rule "" and SortOrder 3, rule "A" allowed with SortOrder 1, and
            // rule "B" denied with SortOrder 2 add the "A" item and then the "" item. The denied
            // item is never added.
            foreach (var item in this.PatientWorkspaceItems.Where(x => string.IsNullOrEmpty(x.Rule) || this.ActionCatalog.CanExecute(x.Rule)).OrderBy(x => x.SortOrder))
            {
                this.PatientWorkspaceService.AddPatientWorkspaceItem(this.PatientId, item.NavigationView);
            }

            // The rule is evaluated against the patient's banner from OpenPatientTiles, and that
            // indexer needs the patient's tile to be open already.
            this.CanViewFaceSheet = this.ActionCatalog.CanExecute("CanViewFacesheetRule", this.PatientWorkspaceService.OpenPatientTiles[this.PatientId]);
            // The result replaces PwhTypes as a whole list, so the setter's rebuild of the handout
            // menu runs once per delivery.
            this.DataQueryService.GetCachedDataItems<PwhType>("PwhType/Search", "~all", false, 1440).Subscribe(p => this.PwhTypes = p.ToList());
        }

        /// <summary>
        /// This panel does not track page views.
        /// </summary>
        public override bool TrackPageView()
        {
            return false;
        }

        /// <summary>
        /// These are filtered and ordered in Initialize; the list itself is never changed.
        /// </summary>
        [ImportMany]
        public List<IPatientWorkspaceItem> PatientWorkspaceItems { get; set; }

        /// <summary>
        /// The report menu's source. Only the "Patient Wellness Handout" entry is edited, in the
        /// PwhTypes setter.
        /// </summary>
        [ImportMany]
        public ObservableCollection<IPatientReportItem> PatientReportItems { get; set; }

        public ICommand PrintPatientProfileReportCommand { get; set; }

        public int ErrorCount
        {
            get { return this.errorCount; }
            set
            {
                this.errorCount = value;
                this.RaisePropertyChanged(() => this.ErrorCount);
            }
        }

        public int WarningCount
        {
            get { return this.warningCount; }
            set
            {
                this.warningCount = value;
                this.RaisePropertyChanged(() => this.WarningCount);
            }
        }

        public bool CanViewFaceSheet
        {
            get { return canViewFaceSheet; }
            set
            {
                canViewFaceSheet = value;
                this.RaisePropertyChanged(() => this.CanViewFaceSheet);
            }
        }

        public List<PwhType> PwhTypes
        {
            get { return pwhTypes; }
            set 
            { 
                pwhTypes = value;
                this.RaisePropertyChanged(() => this.PwhTypes);

                var temp = pwhTypes;
                // The handout entry is taken out and re-added so the bound menu sees a collection
                // change after its sub-items are rebuilt.
                var patientWellnessHandout = this.PatientReportItems.FirstOrDefault(x => x.Name == "Patient Wellness Handout");
                
                // Removing and then re-adding moves the handout entry to the end of the
                // collection, whatever its earlier position was.
                this.PatientReportItems.Remove(patientWellnessHandout);
                if (patientWellnessHandout != null)
                {
                    // Guarantees a collection exists, so the clear and the Add loop below always
                    // have a target.
                    if(patientWellnessHandout.SubReportItems == null)
                        patientWellnessHandout.SubReportItems = new ObservableCollection<SubReportItem>();

                    if (patientWellnessHandout.SubReportItems != null)
                        patientWellnessHandout.SubReportItems.RemoveAll();

                    // Sub-items are rebuilt from scratch in name order; each one carries the
                    // handout type ID as ReportType for the report view.
                    foreach (var o in temp.OrderBy(x => x.Name))
                    {
                        // Example: types "B" (ID 7) and "A" (ID 3) give sub-items "A" with
                        // ReportType 3 and then "B" with ReportType 7. Both use the same handout
                        // report type name.
                        patientWellnessHandout.SubReportItems.Add(
                            new SubReportItem {Name = o.Name, ReportType = o.ID,
                                ReportName = "Brinotec.Modules.PatientProfile.Reports.PatientWellnessHandout, Brinotec.Modules.PatientProfile.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"});
                    }
                }
                // When no "Patient Wellness Handout" item was imported nothing is added to the
                // collection.
                if (patientWellnessHandout != null)
                    this.PatientReportItems.Add(patientWellnessHandout);
            }
        }

        public ICommand PrintFaceSheetCommand { get; set; }


        public void ExecutePrintPatientProfileReportCommand(RadRoutedEventArgs obj)
        {
            // Only menu item clicks open a report; the clicked item's DataContext decides between
            // a top-level report and a handout sub-report.
            var e = obj.OriginalSource as RadMenuItem;
            if (e != null)
            {
                if (e.DataContext is IPatientReportItem)
                {
                    var item = e.DataContext as IPatientReportItem;
                    if (item != null)
                    {
                        // HRN and patient name are passed along with the report name and title for
                        // the report view to use.
                        var uq = new UriQuery {{"PatientId", this.PatientId}, 
                                                {"ReportName", item.ReportName}, 
                                                { "ReportTitle", item.Name },
                                                { "PatientHrcn", this.PatientHrn},
                                                { "PatientName",  this.PatientName}};

                        // All reports open through the same use case; only the query values tell
                        // them apart.
                        this.WorkspaceService.OpenApplicationUseCase("PatientWorkspaceReportView", uq);
                    }
                }

                // Sub-reports also pass ReportType so the one handout report can print the chosen
                // handout type.
                if (e.DataContext is SubReportItem)
                {
                    var item = e.DataContext as SubReportItem;
                    if (item != null)
                    {
                        var uq = new UriQuery {{"PatientId", this.PatientId}, 
                                                {"ReportName", item.ReportName}, 
                                                {"ReportTitle", item.Name},
                                                { "ReportType", item.ReportType },
                                                { "PatientName",  this.PatientName},
                                                { "PatientHrcn", this.PatientHrn} };

                        this.WorkspaceService.OpenApplicationUseCase("PatientWorkspaceReportView", uq);
                    }
                }
            }
        }

        public void ExecutePrintFaceSheetCommand(RadRoutedEventArgs obj)
        {
            // An assembly-qualified type name, passed as ReportName just as the menu items pass
            // theirs.
            var reportName = "Brinotec.Modules.PatientProfile.Reports.FaceSheetReportVista, Brinotec.Modules.PatientProfile.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

            // The face sheet passes no HRN or patient name, unlike the panel's other reports.
            var uq = new UriQuery {{ "PatientId", this.PatientId }, 
                    { "ReportName", reportName}, 
                    { "ReportTitle", "Face Sheet" } 
                                };

            this.WorkspaceService.OpenApplicationUseCase("PatientWorkspaceReportView", uq);
        }

        public void OnWarningsChanged(PatientRecordCheckStatusLoadedEvent args)
        {
            // Record-check counts are shown only for this panel's patient; events for other
            // patients are ignored.
            if (args == null || args.PatientId != this.PatientId)
                return;

            // The event's counts replace the current ones rather than being added to them.
            this.ErrorCount = args.ErrorCount;
            this.WarningCount = args.WarningCount;
        }
    }
}
