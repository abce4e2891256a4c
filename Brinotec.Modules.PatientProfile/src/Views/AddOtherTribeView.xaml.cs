/*
 * Exports this view to MEF as AddOtherTribeView, creating a fresh instance on each request and
 * binding it to the imported view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for AddOtherTribeView.xaml
    /// </summary>
    [Export("AddOtherTribeView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddOtherTribeView
    {
        public AddOtherTribeView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Assigning DataContext here hands the view model to every binding in the XAML tree that
        /// has no source of its own.
        /// </summary>
        [Import]
        public AddOtherTribeViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
