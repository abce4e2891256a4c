/*
 * Code-behind with no behavior beyond building its XAML and taking a MEF-imported view model as
 * DataContext; NonShared gives each importer its own window instance.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// This is the view to edit a letter.
    /// </summary>
    [Export("LetterEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LetterEditView : RadWindow
    {
        public LetterEditView()
        {
            InitializeComponent();
        }

        [Import]
        public LetterEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
