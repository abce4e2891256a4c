/*
 * Exports an edit control to MEF with a new instance per request and sets the injected view model
 * as its DataContext. A nested Sequence type raises change notifications and builds fixed
 * three-entry choice lists. The property-changed handler uses one of these lists to refill the
 * item source of a Telerik grid combo-box column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using Brinotec.Client.Infrastructure.Events;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("ResourceSequenceEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ResourceSequenceEditView : UserControl
    {
        public ResourceSequenceEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender must be a GridViewComboBoxColumn, and any other sender makes the cast throw.
        /// Each call assigns a newly built list rather than reusing the previous one.
        /// </summary>
        private void ResourceSequenceEditView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ((Telerik.Windows.Controls.GridViewComboBoxColumn)sender).ItemsSource = Sequence.GetSequences1();
        }
        [Import]
        public ResourceSequenceEditViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
        public class Sequence : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Name goes through its property and raises PropertyChanged, while id is written
            /// straight to the field and raises nothing.
            /// </summary>
            public Sequence(int id, string name)
            {
                this.Name = name;
                this.id = id;
            }

            private Int32 id;
            public Int32 ID
            {
                get { return id; }
                set { id = value; OnPropertyChanged("ID"); }
            }
            private string name;
            public string Name
            {
                get { return name; }
                set { name = value; OnPropertyChanged("Name"); }
            }
            /// <summary>
            /// Builds a new list on every call, with IDs 1, 2 and 3 whose names are those same
            /// digits as text.
            /// </summary>
            public static List<Sequence> GetSequences()
            {
                return new List<Sequence>(){
                    new Sequence(1, "1"),
                    new Sequence(2, "2"),
                    new Sequence(3, "3")
                   };
            }
            public static List<Sequence> GetSequences1()
            {
                return new List<Sequence>(){
                    new Sequence(1, "1"),
                    new Sequence(2, "2"),
                    new Sequence(3, "3")
                   };
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string property)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
