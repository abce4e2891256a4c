/*
 * Executes the bound command on each SelectionChanged of a Selector. It passes the selector's
 * current SelectedItem rather than the event's added items, so the parameter is null when the
 * selection is cleared.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Prism.Commands;

namespace Brinotec.Client.Infrastructure.Commands
{
    public class SelectorSelectedCommandBehavior : CommandBehaviorBase<Selector>
    {
        public SelectorSelectedCommandBehavior(Selector selectableObject) : base(selectableObject)
        {
            selectableObject.SelectionChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CommandParameter = TargetObject.SelectedItem;
            ExecuteCommand();
        }
    }
}
