/*
 * Attaches an ICommand to any Selector through the Command attached property. Its change callback
 * finds or creates a single SelectorSelectedCommandBehavior per selector and gives it the new
 * command. The behavior is stored in a private attached property. It executes the command with the
 * selected item whenever the selection changes.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brinotec.Client.Infrastructure.Commands
{
    public static class SelectorSelected
    {
        private static readonly DependencyProperty SelectedCommandBehaviorProperty =
            DependencyProperty.RegisterAttached("SelectedCommandBehavior", typeof (SelectorSelectedCommandBehavior),
                                                typeof (SelectorSelected), null);

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(SelectorSelected),
                                                new PropertyMetadata(OnSetCommandCallback));

        public static void SetCommand(Selector selector, ICommand command)
        {
            selector.SetValue(CommandProperty, command);
        }

        public static ICommand GetCommand(Selector selector)
        {
            return selector.GetValue(CommandProperty) as ICommand;
        }

        private static void OnSetCommandCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var selector = dependencyObject as Selector;

            if (selector != null)
            {
                // A null or non-ICommand value leaves the behavior in place with its command
                // cleared.
                GetOrCreateBehavior(selector).Command = e.NewValue as ICommand;
            }
        }

        private static SelectorSelectedCommandBehavior GetOrCreateBehavior(Selector selector)
        {
            var behavior = selector.GetValue(SelectedCommandBehaviorProperty) as SelectorSelectedCommandBehavior;

            // Only the first command set creates a behavior, so each selector gets one
            // SelectionChanged subscription.
            if(behavior == null)
            {
                behavior = new SelectorSelectedCommandBehavior(selector);
                selector.SetValue(SelectedCommandBehaviorProperty, behavior);
            }

            return behavior;
        }
    }
}
