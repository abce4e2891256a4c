/*
 * Code-behind for the AOB/ROI edit control, which MEF exports as "AobRoiEditView" and creates
 * fresh for each import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("AobRoiEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AobRoiEditView : UserControl
    {
        public AobRoiEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This property is write-only, and the injected view model is kept only as the
        /// DataContext.
        /// </summary>
        [Import]
        public AobRoiEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
