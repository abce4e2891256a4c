/*
 * Exports a scheduler group view for MEF composition, which injects its view model as the
 * DataContext so the XAML bindings resolve against it.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("SchedulerGroupView")]
    public partial class SchedulerGroupView
    {
        public SchedulerGroupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this only after the constructor has run, so bindings have no source until the
        /// import is satisfied.
        /// </summary>
        [Import]
        public SchedulerGroupViewModel ViewModel
        {
            // The getter casts DataContext directly and throws if another type was set.
            get { return (SchedulerGroupViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
