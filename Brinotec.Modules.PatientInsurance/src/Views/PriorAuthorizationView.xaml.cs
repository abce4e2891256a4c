/*
 * Code-behind that receives PriorAuthorizationViewModel from MEF as its DataContext. With no
 * PartCreationPolicy, the default Any policy lets the container reuse a single shared instance
 * unless an importer asks for a non-shared one.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PriorAuthorizationView")]
    public partial class PriorAuthorizationView
    {
        public PriorAuthorizationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the generic import into a view.
        /// </summary>
        [Import]
        public PriorAuthorizationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
