/*
 * Attached properties that let bindings drive a Telerik RadScheduleView. Setting FirstVisibleDate
 * moves the control's current date and selects one day from that moment. Setting VisibleDays
 * resizes the active view definition and its large navigation step. Both change callbacks throw
 * InvalidOperationException when attached to anything but a RadScheduleView. WPF runs them only
 * when the value actually changes, so assigning the same value twice does nothing.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Behaviors
{
    public class RadSchedulerExtension : DependencyObject
    {
        /// <summary>
        /// Defaults to DateTime.MinValue, and no callback runs for the default, so the scheduler
        /// keeps its own date until a value is set.
        /// </summary>
        public static readonly DependencyProperty FirstVisibleDateProperty = DependencyProperty.RegisterAttached(
           "FirstVisibleDate",
           typeof(DateTime),
           typeof(RadSchedulerExtension),
           new PropertyMetadata(default(DateTime), OnFirstVisibleDateChanged));

        public static DateTime GetFirstVisibleDate(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (DateTime)element.GetValue(FirstVisibleDateProperty);
        }

        public static void SetFirstVisibleDate(DependencyObject element, DateTime value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(FirstVisibleDateProperty, value);
        }

        /// <summary>
        /// Defaults to 0, and no callback runs for that default, so the view definition stays
        /// untouched until a different count is assigned.
        /// </summary>
        public static readonly DependencyProperty VisibleDaysProperty =
            DependencyProperty.RegisterAttached(
                "VisibleDays",
                typeof(int),
                typeof(RadSchedulerExtension),
                new PropertyMetadata(0, OnVisibleDaysChanged));

        public static int GetVisibleDays(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (int)element.GetValue(VisibleDaysProperty);
        }

        public static void SetVisibleDays(DependencyObject element, int value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(VisibleDaysProperty, value);
        }

        private static void OnFirstVisibleDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = d as RadScheduleView;
            if (scheduler == null)
            {
                throw new InvalidOperationException("The RadSchedulerExtension.FirstVisibleDate attached property can only be applied to Scheduler controls.");
            }

            var newValue = (DateTime)e.NewValue;

            // The current date moves first, so the selection that follows lands in the newly shown
            // range.
            scheduler.CurrentDate = newValue;
            // The slot runs exactly one day from the new value, including its time part; for
            // example, 09:00 selects through 09:00 the next day.
            scheduler.SelectedSlot = new Slot(newValue, newValue.AddDays(1));
        }

        private static void OnVisibleDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduler = d as RadScheduleView;
            if (scheduler == null)
            {
                throw new InvalidOperationException("The RadSchedulerExtension.TimeScale attached property can only be applied to Scheduler controls.");
            }

            // Binding a non-integer value here throws an InvalidCastException.
            var visibleDays = (Int32)e.NewValue;
            // ActiveViewDefinition is dereferenced on both paths, so the scheduler must already
            // have an active view.
            Telerik.Windows.Controls.DayViewDefinition dvd = scheduler.ActiveViewDefinition as Telerik.Windows.Controls.DayViewDefinition;
            int changeIntervalDays;
            if (dvd != null)
            {
                scheduler.ActiveViewDefinition.VisibleDays = visibleDays;
                changeIntervalDays = visibleDays;
                // Fewer than 30 days steps by that many days, while 30 or more steps by one month;
                // for example, 7 moves a week and 31 moves a month.
                scheduler.ActiveViewDefinition.LargeChangeInterval = changeIntervalDays < 30
                    ? new DateTimeInterval(changeIntervalDays, 0)
                    : new DateTimeInterval(0, 1);
                return;
            }
            // Other view definition types get the same visible-day count and large step as day
            // views.
            scheduler.ActiveViewDefinition.VisibleDays = visibleDays;
            changeIntervalDays = visibleDays;
            scheduler.ActiveViewDefinition.LargeChangeInterval = changeIntervalDays < 30
                ? new DateTimeInterval(changeIntervalDays, 0)
                : new DateTimeInterval(0, 1);
        }
    }
}
