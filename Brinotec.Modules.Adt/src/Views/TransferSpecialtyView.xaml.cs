/*
 * Treating-specialty transfer screen exported to MEF by contract name, one new instance per
 * request. It binds the imported view model and lets it ask the view to clear the autocomplete's
 * remembered search text.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("TransferSpecialtyView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TransferSpecialtyView
    {
        public TransferSpecialtyView()
        {
            InitializeComponent();
        }

        [Import]
        public TransferSpecialtyViewModel ViewModel
        {
            set 
            { 
                DataContext = value;

                // The view model signals through this event, and the handler below forwards it to
                // the autocomplete control.
                value.RequestClearLastSearch += Value_RequestClearLastSearch;
            }
        }

        private void Value_RequestClearLastSearch(object sender, EventArgs e)
        {
            TreatingSpecialtyAutoComplete.ResetLastSearchText();
        }
    }
}
