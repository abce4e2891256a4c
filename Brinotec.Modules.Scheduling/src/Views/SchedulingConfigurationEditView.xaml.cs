/*
 * Configuration editor exported to MEF whose code-behind supplies parameters to a Telerik report
 * viewer. When rendering begins, the handler sets the current facility and user IDs from the view
 * model's context and an appointment list holding 0. It then copies every parameter of the letters
 * configuration's report item.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Constants;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.ReportViewer.Silverlight;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("SchedulingConfigurationEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SchedulingConfigurationEditView
    {
        private ReportViewer LetterReportViewer;

        public SchedulingConfigurationEditView()
        {
            InitializeComponent();
        }

        [Import]
        public SchedulingConfigurationEditViewModel ViewModel
        {
            get { return DataContext as SchedulingConfigurationEditViewModel; }
            set { DataContext = value; }
        }

        private void LetterReportViewer_RenderBegin(object sender, RenderBeginEventArgs args)
        {
            LetterReportViewer = (ReportViewer) sender;
            // Hard cast: a DataContext of another type throws here, and a null one fails on the
            // next line.
            var viewModel = (SchedulingConfigurationEditViewModel) DataContext;
            var reportItem = viewModel.LettersConfigViewModel.ReportItem;

            args.ParameterValues["rpFacilityId"] = viewModel.AppContext.CurrentDivision.ID;
            args.ParameterValues["rpUserId"] = viewModel.AppContext.CurrentUser.Id;
            args.ParameterValues["rpAppointments"] = new object[] {0};

            // This runs after the fixed entries, so a report parameter with the same key, such as
            // rpUserId, overwrites the value set above.
            foreach (var reportParam in reportItem.ReportParam)
            {
                args.ParameterValues[reportParam.Key] = reportParam.Value;
            }
        }
    }
}
