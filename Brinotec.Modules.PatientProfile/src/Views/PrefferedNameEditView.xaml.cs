/*
 * Provides a WPF control exported to MEF under a string contract, whose bindings resolve against a
 * view model that MEF injects.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("PrefferedNameEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PrefferedNameEditView : UserControl
    {

        public PrefferedNameEditView()
        {
            InitializeComponent();
        }
          /// <summary>
          /// MEF calls this setter after the constructor, so bindings stay unresolved until
          /// composition assigns DataContext; NonShared gives each request its own view.
          /// </summary>
          [Import]
        public PrefferedNameEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }


      
    }
}
