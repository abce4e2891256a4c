/*
 * Executes the bound command whenever a Calendar's selected dates change, passing the newly added
 * dates as its parameter.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;

namespace Brinotec.Client.Infrastructure.Commands
{
    public class CalendarSelectionChangedCommandBehavior : CommandBehaviorBase<Calendar>
    {
        public CalendarSelectionChangedCommandBehavior(Calendar control) : base(control)
        {
            control.SelectedDatesChanged += SelectionChanged;
        }

        private void SelectionChanged(object sender, RoutedEventArgs e)
        {
            // AddedItems holds only the dates just selected, not the whole selection.
            var args = e as SelectionChangedEventArgs;
            if (args != null)
            {
                CommandParameter = args.AddedItems;
                ExecuteCommand();
            }
        }
    }
}
