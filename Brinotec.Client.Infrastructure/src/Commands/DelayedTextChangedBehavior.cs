/*
 * Runs a bound command with a TextBox's text once typing has paused for two seconds, and blocks
 * keys flagged by IsUrlReserved and IsUrlUnsafe. The static DelayedTextChange class exposes
 * Command and CommandParameter attached properties. Setting either one creates, on first use, one
 * DelayedTextChangedBehavior per TextBox, stores it in a third attached property, and updates it.
 * The behavior turns TextChanged into an Rx stream, throttles it, and posts back to the UI
 * dispatcher before reading Text and executing the command. Key handling matches
 * BlockSpecialCharactersBehavior, including the Shift flag kept between KeyDown and KeyUp.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Util;
using System.Reactive.Concurrency;

namespace Brinotec.Client.Infrastructure.Commands
{
    public class DelayedTextChangedBehavior : CommandBehaviorBase<TextBox>
    {
        private bool isShiftPressed;

        public DelayedTextChangedBehavior(TextBox targetObject)
            : base(targetObject)
        {
            // Throttle emits only after two seconds with no further TextChanged. Typing "abc"
            // quickly therefore yields one execution, about two seconds after the "c".
            Observable
                .FromEventPattern<TextChangedEventArgs>(targetObject, "TextChanged")
                .Throttle(TimeSpan.FromMilliseconds(2000), Scheduler.Default)
                .Subscribe(x =>
                {
                    // Throttle emits on a Scheduler.Default thread, so reading Text and executing
                    // the command are posted to the UI dispatcher.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // The current text replaces any CommandParameter set through the attached
                        // property before every execution.
                        CommandParameter = TargetObject.Text;
                        ExecuteCommand();
                    });
                });

            targetObject.KeyDown += OnKeyDown;
            targetObject.KeyUp += OnKeyUp;
            isShiftPressed = false;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (TargetObject.Visibility == Visibility.Collapsed ||
                TargetObject.IsEnabled == false ||
                TargetObject.IsReadOnly)
            {
                return;
            }

            if (e.Key == Key.Shift)
            {
                isShiftPressed = true;
            }

            // Handled true keeps the key from the TextBox. Keys that are not flagged get Handled
            // false.
            e.Handled = e.Key.IsUrlReserved() || e.Key.IsUrlUnsafe(e.PlatformKeyCode, isShiftPressed);
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (TargetObject.Visibility == Visibility.Collapsed ||
                TargetObject.IsEnabled == false ||
                TargetObject.IsReadOnly)
            {
                return;
            }

            if (e.Key == Key.Shift)
            {
                isShiftPressed = false;
            }
        }
    }

    public static class DelayedTextChange
    {
        /// <summary>
        /// Holds the single behavior per TextBox that both property callbacks reuse. It is
        /// registered with DelayedTextChangedBehavior as owner type.
        /// </summary>
        public static readonly DependencyProperty DelayedTextChangedBehaviorProperty =
            DependencyProperty.RegisterAttached("DelayedTextChangedBehavior", typeof(DelayedTextChangedBehavior),
            typeof(DelayedTextChangedBehavior), null);

        public static readonly DependencyProperty
           CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(DelayedTextChange),
           new PropertyMetadata(CommandPropertyChanged));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        private static void CommandPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var textBox = dependencyObject as TextBox;

            if (textBox != null)
            {
                // Later Command changes on the same TextBox reuse the stored behavior, so the Rx
                // subscription and the key handlers are added only once.
                GetOrCreateBehavior(textBox).Command = e.NewValue as ICommand;
            }
        }

        public static readonly DependencyProperty
          CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(DelayedTextChange),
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
            var textBox = dependencyObject as TextBox;
            if (textBox != null)
            {
                // This also creates the behavior, so setting only CommandParameter already starts
                // the throttled stream and the key blocking.
                GetOrCreateBehavior(textBox).CommandParameter = e.NewValue;
            }
        }

        private static DelayedTextChangedBehavior GetOrCreateBehavior(TextBox targetObject)
        {
            var behavior = targetObject.GetValue(DelayedTextChangedBehaviorProperty) as DelayedTextChangedBehavior;
            if (behavior == null)
            {
                behavior = new DelayedTextChangedBehavior(targetObject);
                targetObject.SetValue(DelayedTextChangedBehaviorProperty, behavior);
            }
            return behavior;
        }
    }
}
