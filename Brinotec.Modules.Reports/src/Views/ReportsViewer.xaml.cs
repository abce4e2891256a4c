/*
 * Hosts the report viewer control and fills the report parameters from the selected ReportItem and
 * the application context on its first render. The handler detaches itself before doing anything
 * else, so later renders keep the values set the first time.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows.Controls;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.ViewModel;
using System.Windows;
using Telerik.ReportViewer.Silverlight;
using Brinotec.Modules.Reports.ViewModels;

namespace Brinotec.Modules.Reports.Views
{
    [Export("ReportsViewer")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReportsViewer : UserControl
    {
        public ReportsViewer()
        {
            InitializeComponent();
            this.MainReportViewer.RenderBegin += MainReportViewerRenderBegin;
        }

        void MainReportViewerRenderBegin(object sender, RenderBeginEventArgs args)
        {
            this.MainReportViewer.RenderBegin -= MainReportViewerRenderBegin;
            var vm = (ReportViewerModel)DataContext;
            ReportItem reportItem = vm.ReportItem;

            // Four fixed parameters identify the report, division, user and logged-in facility;
            // the report's own ReportParam pairs follow under their own keys.
            args.ParameterValues["rpReportName"] = reportItem.Name;
            args.ParameterValues["rpFacilityId"] = vm.AppContext.CurrentDivision.ID;
            args.ParameterValues["rpUserId"] = vm.AppContext.CurrentUser.Id;
            args.ParameterValues["rpServerId"] = vm.AppContext.LoggedInFacility.Id;

            foreach (ReportParam reportParam in reportItem.ReportParam)
            {
                args.ParameterValues[reportParam.Key] = reportParam.Value;
            }
        }

        [Import]
        public ReportViewerModel ViewModel
        {
            set { this.DataContext = value; }
        }

    }
}
