/*
 * Bed-inactivation screen exported to MEF by contract name; NonShared gives every importer its own
 * instance, bound to an injected view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("InactivateBedView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InactivateBedView
    {
        public InactivateBedView()
        {
            InitializeComponent();
        }

        [Import]
        public InactivateBedViewModel ViewModel
        {
            // Assigning the DataContext is what connects the XAML bindings to this view model.
            set { DataContext = value; }
        }
    }
}
