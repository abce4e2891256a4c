using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{

    /// <summary>
    /// The view that provides the default interface to manage Patient flags.
    /// </summary>
    [Export("PatientFlagsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientFlagsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientFlagsView"/> class.
        /// </summary>
        public PatientFlagsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the view model injected by MEF.
        /// </summary>
        /// <value>The view model.</value>
        [Import]
        public PatientFlagsViewModel ViewModel
        {
            set
            {
                // Injected after construction; the grid picks up the model through the inherited
                // DataContext. With no getter, code reaches the model only via DataContext.
                this.DataContext = value;
            }
        }
    }
}
