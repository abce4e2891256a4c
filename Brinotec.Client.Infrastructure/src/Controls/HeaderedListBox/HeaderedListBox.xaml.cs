/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content and adds no
 * logic or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Brinotec.Client.Infrastructure.Converters;

namespace Brinotec.Client.Infrastructure.Controls.HeaderedListBox {
    public partial class HeaderedListBox : UserControl {

        public HeaderedListBox() {
            InitializeComponent();
    
        }

    }
}
