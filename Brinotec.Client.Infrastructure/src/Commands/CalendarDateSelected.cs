/*
 * Lets XAML bind an ICommand to a Calendar through the attached Command property. Setting the
 * property runs OnSetCommandCallback, which finds or creates one
 * CalendarSelectionChangedCommandBehavior per calendar and hands it the new command. The behavior
 * is kept in a private attached property. It then executes the command whenever the selected dates
 * change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brinotec.Client.Infrastructure.Commands
{
    public static class CalendarDateSelected
    {
        public static readonly DependencyProperty
            CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CalendarDateSelected),
            new PropertyMetadata(OnSetCommandCallback));

        /// <summary>
        /// Private storage for the per-calendar behavior, so that repeated Command changes reuse
        /// one behavior and one event subscription.
        /// </summary>
        private static readonly DependencyProperty
            CalendarDateSelectedCommandBehaviorProperty = DependencyProperty.RegisterAttached("CalendarDateSelectedCommandBehavior",
            typeof(CalendarSelectionChangedCommandBehavior), typeof(CalendarDateSelected), null);

        public static void SetCommand(Calendar control, ICommand command)
        {
            (control).SetValue(CommandProperty, command);
        }

        public static ICommand GetCommand(Calendar control)
        {
            return (control).GetValue(CommandProperty) as ICommand;
        }

        private static void OnSetCommandCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var calendar = dependencyObject as Calendar;

            // Targets that are not a Calendar are ignored. A null or non-ICommand value clears the
            // behavior's command through the as cast.
            if (calendar != null)
            {
                GetOrCreateBehavior(calendar).Command = e.NewValue as ICommand;
            }
        }

        private static CalendarSelectionChangedCommandBehavior GetOrCreateBehavior(Calendar control)
        {
            var behavior = (control).GetValue(CalendarDateSelectedCommandBehaviorProperty)
                                as CalendarSelectionChangedCommandBehavior;

            if (behavior == null)
            {
                // Created only on the first set. The behavior's constructor subscribes to
                // SelectedDatesChanged.
                behavior = new CalendarSelectionChangedCommandBehavior(control);
                (control).SetValue(CalendarDateSelectedCommandBehaviorProperty, behavior);
            }

            return behavior;
        }
        
    }
}
