/*
 * Turns a ListBoxItem container into its zero-based position in the owning ListBox, written as an
 * invariant-culture string for display.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class ListBoxItemIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            var listBoxItem = value as ListBoxItem;
            var listBox = ItemsControl.ItemsControlFromItemContainer(listBoxItem) as ListBox;

            // A value that is not a ListBoxItem, or an item with no owning ListBox, yields "0".
            // The third item in a list yields "2".
            if (listBox != null && listBox.ItemContainerGenerator != null && listBoxItem != null)
                return listBox.ItemContainerGenerator.IndexFromContainer(listBoxItem).ToString(CultureInfo.InvariantCulture);

            return "0";
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
