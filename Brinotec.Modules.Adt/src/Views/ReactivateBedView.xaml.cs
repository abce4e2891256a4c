/*
 * Bed-reactivation screen exported to MEF by contract name, created fresh per request and bound to
 * its imported view model through the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("ReactivateBedView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReactivateBedView
    {
        public ReactivateBedView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// There is no getter; the view model is reachable only through DataContext.
        /// </summary>
        [Import]
        public ReactivateBedViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
