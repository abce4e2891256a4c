/*
 * Shows an about window whose report viewer gets its parameters from the window's view model just
 * before each render. The view model arrives through the MEF import below and becomes the
 * DataContext. The RenderBegin handler casts DataContext back to AboutViewModel, so a render
 * before that import would fail. The handler joins the user's roles, application refs and module
 * types into single strings for the report.
 */
using System.ComponentModel.Composition;
using System.Text;
using System.Windows.Controls;
using Brinotec.Client.Infrastructure.Extensions;
using Telerik.ReportViewer.Silverlight;
using Telerik.Windows.Controls;


namespace Brinotec.Client.Infrastructure.About
{
    [Export("AboutView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AboutView : RadWindow
    {
        public AboutView()
        {

            InitializeComponent();
            MainReportViewer.RenderBegin += ReportViewer1_RenderBegin;
        }

        void ReportViewer1_RenderBegin(object sender, RenderBeginEventArgs args)
        {

            args.ParameterValues["UserName"] = ((AboutViewModel)DataContext).AppContext.CurrentUser.Name;
            args.ParameterValues["DataBase"] = ((AboutViewModel)DataContext).AppContext.LoggedInFacility.Name;

            var roles = new StringBuilder("");
            foreach (var role in ((AboutViewModel)DataContext).UserRoles)
            {
                roles.Append(role);
                roles.Append(", ");
            }

            // Each role is followed by ", ", so TrimEnd drops the final space and TrimEnd(',')
            // drops the final comma. For example, ["Admin","Clerk"] gives "Admin, Clerk, " and
            // ends as "Admin, Clerk"; an empty list gives an empty string.
            args.ParameterValues["Roles"] = roles.ToString().TrimEnd().TrimEnd(',');

            var xaps = new StringBuilder("");
            foreach (var a in ((AboutViewModel)DataContext).LoadedApplications)
            {
                // Only the third dot-separated segment is used, so every ref needs at least three
                // segments or s[2] throws.
                var s = a.Split('.');
                xaps.Append(s[2].SplitCamelCase());
                xaps.Append(", ");
            }

            args.ParameterValues["XapApps"] = xaps.ToString().TrimEnd().TrimEnd(',');

            var modules = new StringBuilder("");
            foreach (var a in ((AboutViewModel)DataContext).LoadedModules)
            {
                modules.Append(a);
                modules.Append(":");
            }

            // Module types are joined by ":" with no space, so only the trailing colon is trimmed.
            args.ParameterValues["XapModules"] = modules.ToString().TrimEnd().TrimEnd(':');
        }

        /// <summary>
        /// Write-only: MEF sets it after construction, and the value is stored only in DataContext,
        /// which the render handler reads.
        /// </summary>
        [Import]
        public AboutViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
