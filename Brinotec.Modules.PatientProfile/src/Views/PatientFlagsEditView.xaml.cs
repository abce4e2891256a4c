using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// The view that provides the edit interface for Patient flag assignments.
    /// </summary>
    [Export("PatientFlagsEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientFlagsEditView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientFlagsEditView"/> class.
        /// </summary>
        public PatientFlagsEditView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the view model injected by MEF.
        /// </summary>
        /// <value>The view model.</value>
        [Import]
        public PatientFlagsEditViewModel ViewModel
        {
            set
            {
                // MEF sets this after the constructor has run, so bindings created by
                // InitializeComponent resolve only now. The model is kept nowhere else; read it
                // back through DataContext.
                this.DataContext = value;
            }
        }
    }
}
