/*
 * Code-behind for a view whose imported view model becomes its data context and can ask the view
 * to reset the ward search box. The view model raises an event, and the view answers by clearing
 * the autocomplete control's remembered text.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("RoombedConfigurationEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RoombedConfigurationEditView : UserControl
    {
        public RoombedConfigurationEditView()
        {
            InitializeComponent();
        }

        [Import]
        public RoombedConfigurationEditViewModel ViewModel
        {
            set
            {
                this.DataContext = value;

                // This event lets the view model trigger a reset on a control that exists only in
                // the view's XAML.
                value.RequestClearLastSearch += this.Value_RequestClearLastSearch;
            }
        }

        /// <summary>
        /// Sender and arguments are ignored; the handler only resets the ward autocomplete's last
        /// search text.
        /// </summary>
        private void Value_RequestClearLastSearch(object sender, EventArgs e)
        {
            this.WardSearchAutoComplete.ResetLastSearchText();
        }
    }
}
