// Stand-in for the vendor's Xceed.Silverlight.ListBox.ListBox: a plain WPF list box with the members Brinotec uses
// (GroupDescriptions besides ItemsSource and ItemTemplate). It is never licensed: no key is set anywhere and the
// vendor's key validation is not part of this stand-in, so the control always goes to its NotLicensed state.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Silverlight.ListBox
{
    /// <summary>
    /// Lists ItemsSource with ItemTemplate, grouped by GroupDescriptions under a header per group.
    /// </summary>
    [TemplateVisualState(GroupName = "LicensingStates", Name = "Licensed")]
    [TemplateVisualState(GroupName = "LicensingStates", Name = "NotLicensed")]
    public class ListBox : System.Windows.Controls.ListBox
    {
        public ListBox()
        {
            this.GroupStyle.Add(System.Windows.Controls.GroupStyle.Default);
        }

        /// <summary>
        /// How the items are grouped, e.g. a PropertyGroupDescription on "Section".
        /// </summary>
        /// <summary>
        /// Takes any object, as the vendor's list does; what is not a sequence lists nothing.
        /// </summary>
        public new object ItemsSource
        {
            get { return base.ItemsSource; }
            set { base.ItemsSource = value as System.Collections.IEnumerable; }
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get { return this.Items.GroupDescriptions; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            VisualStateManager.GoToState(this, "NotLicensed", false);
        }
    }
}
