/*
 * Code-behind for a MEF-exported user control, made anew for each import, that binds its injected
 * NotesViewModel as DataContext, sorts under Prism hint "008", and keeps its notes scroller at the
 * bottom.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.PatientProfile.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("NotesView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("008")]
    public partial class NotesView : UserControl
    {
        public NotesView()
        {
            InitializeComponent();
        }

        [Import]
        public NotesViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Each time the text block changes size, the scroller jumps to its end, so text that grows
        /// stays visible at the bottom.
        /// </summary>
        private void TextBlock_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            NotesScroll.ScrollToBottom();
        }

    }
}
