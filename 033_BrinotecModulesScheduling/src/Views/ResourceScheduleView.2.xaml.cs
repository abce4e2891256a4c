using Brinotec.Modules.Scheduling.Model;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// This user control allows room scheduling
    /// </summary>
    public partial class ResourceScheduleView
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ResourceScheduleView()
        {
            // Loads the XAML-defined room schedule layout.
            InitializeComponent();
        }
    }
}
