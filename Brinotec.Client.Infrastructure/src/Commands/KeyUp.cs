/*
 * Setting Command or CommandParameter on a TextBox forwards the new value to one
 * KeyUpCommandBehavior stored in the KeyUpBehavior attached property of that box. Whichever of the
 * two is set first creates the behaviour, so they can be set in either order, and each later
 * change reuses it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brinotec.Client.Infrastructure.Commands
{
    /// <summary>
    /// Attached Command and CommandParameter for a TextBox that run the command on every key
    /// release.
    /// </summary>
    public static class KeyUp
    {
        /// <summary>
        /// Registered with null metadata, so its default is null; GetOrCreateBehavior reads that
        /// null as no behaviour yet.
        /// </summary>
        public static readonly DependencyProperty KeyUpBehaviorProperty =
            DependencyProperty.RegisterAttached("KeyUpBehavior", typeof(KeyUpCommandBehavior),
            typeof(KeyUpCommandBehavior), null);

        public static readonly DependencyProperty
           CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(KeyUp),
           new PropertyMetadata(CommandProperty_Changed));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        private static void CommandProperty_Changed(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var textBox = dependencyObject as TextBox;

            // A Command set on anything that is not a TextBox is still stored, but nothing is
            // created or run for it.
            if (textBox != null)
            {
                // A null new value is forwarded as null, and it still creates a behaviour on a box
                // that had none.
                GetOrCreateBehavior(textBox).Command = e.NewValue as ICommand;
            }
        }

        public static readonly DependencyProperty
            CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(KeyUp),
            new PropertyMetadata(CommandParameterProperty_Changed));

        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }

        private static void CommandParameterProperty_Changed(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var textbox = dependencyObject as TextBox;
            if (textbox != null)
            {
                // The parameter is forwarded as set, with no conversion; if it is set before
                // Command, the behaviour exists with no command until Command arrives.
                GetOrCreateBehavior(textbox).CommandParameter = e.NewValue;
            }
        }

        /// <summary>
        /// Holds one KeyUpCommandBehavior per text box, so the KeyUp handler is added once.
        /// </summary>
        private static KeyUpCommandBehavior GetOrCreateBehavior(TextBox targetObject)
        {
            var behavior = targetObject.GetValue(KeyUpBehaviorProperty) as KeyUpCommandBehavior;
            if (behavior == null)
            {
                behavior = new KeyUpCommandBehavior(targetObject);
                targetObject.SetValue(KeyUpBehaviorProperty, behavior);
            }
            return behavior;
        }
    }
}
