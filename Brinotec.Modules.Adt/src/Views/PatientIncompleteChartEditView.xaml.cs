/*
 * Editor for a patient's incomplete chart, exported to MEF as non-shared, with the injected view
 * model as its DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.Adt.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Modules.Adt.Views
{
    [Export("PatientIncompleteChartEditView"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientIncompleteChartEditView : UserControl
    {
        public PatientIncompleteChartEditView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientIncompleteChartEditViewModel ViewModel
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// Public, so code that holds the view can scroll the action list's scroll viewer to its
        /// end.
        /// </summary>
        public void ActionListScrollToBottom()
        {
            ActionListScroll.ScrollToBottom();
        }
    }
}
