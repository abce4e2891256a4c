/*
 * Binds a Calendar's selected dates to an IList through the attached Items property. The first
 * Items value set on a calendar creates a SelectedDatesBehavoir and stores it in a private
 * attached property; later Items values leave that instance and its list in place. The behavior
 * syncs both ways: any change to an observable list rebuilds the calendar selection, and calendar
 * selection changes edit the list. In MultipleRange mode a picked date adds its whole
 * Sunday-to-Saturday week, and in SingleRange mode its whole month. Each side drops its
 * subscription to the other's event while it writes, so the two handlers don't trigger each other.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    public static class SelectedDates
    {
        /// <summary>
        /// Holds the behavior instance per calendar; it is registered with Calendar as owner.
        /// </summary>
        private static readonly DependencyProperty SelectedDatesBehaviorProperty = DependencyProperty.RegisterAttached(
            "SelectedDatesBehavoir", typeof(SelectedDatesBehavoir), typeof(Calendar), null);

        public static readonly DependencyProperty ItemsProperty = DependencyProperty.RegisterAttached("Items",
            typeof(IList), typeof(SelectedDates), new PropertyMetadata(null, ItemsPropertyChanged));

        public static void SetItems(Calendar calendar, IList list)
        {
            calendar.SetValue(ItemsProperty, list);
        }

        public static IList GetItems(Calendar calendar)
        {
            return calendar.GetValue(ItemsProperty) as IList;
        }

        /// <summary>
        /// A value that is not an IList arrives as a null list.
        /// </summary>
        private static void ItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as Calendar;
            if (target != null)
            {
                AttachBehavior(target, e.NewValue as IList);
            }
        }

        private static void AttachBehavior(Calendar target, IList list)
        {
            var behavior = target.GetValue(SelectedDatesBehaviorProperty) as SelectedDatesBehavoir;

            if (behavior == null)
            {
                behavior = new SelectedDatesBehavoir(target, list);
                target.SetValue(SelectedDatesBehaviorProperty, behavior);
            }
        }
    }

    /// <summary>
    /// One instance per calendar; it subscribes to the calendar's events and to the list's
    /// CollectionChanged when the list raises it.
    /// </summary>
    public class SelectedDatesBehavoir
    {
        private readonly Calendar _calendar;
        private readonly IList _boundList;
        /// <summary>
        /// The lock and the flag are static, so one lock and one flag are shared by every instance
        /// on every calendar.
        /// </summary>
        private static readonly object _lock = new object();
        private static bool AreDatesSelected = false;

        public SelectedDatesBehavoir(Calendar calendar, IList boundList)
        {
            _boundList = boundList;
            _calendar = calendar;

            _calendar.Loaded += OnLoaded;
            _calendar.SelectedDatesChanged += OnCalendarSelectionChanged;

            var incc = boundList as INotifyCollectionChanged;
            if (incc != null)
                incc.CollectionChanged += OnDataBoundCollectionChanged;
        }

        /// <summary>
        /// The handler is detached so clearing and refilling SelectedDates doesn't re-enter
        /// OnCalendarSelectionChanged; each list item is cast to DateTime, so the list must hold
        /// only DateTime values.
        /// </summary>
        private void UpdateCalendarDateSelection()
        {

            _calendar.SelectedDatesChanged -= OnCalendarSelectionChanged;
            _calendar.SelectedDates.Clear();
            foreach (var date in _boundList)
            {
                _calendar.SelectedDates.Add((DateTime)date);
            }
            _calendar.SelectedDatesChanged += OnCalendarSelectionChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnDataBoundCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
			UpdateCalendarDateSelection();
        }

        /// <summary>
        /// List notifications are suspended so the edits below don't trigger a rebuild halfway
        /// through; removed dates leave the list first.
        /// </summary>
        private void OnCalendarSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var incc = _boundList as INotifyCollectionChanged;
            if (incc != null)
                incc.CollectionChanged -= OnDataBoundCollectionChanged;

            if (e.RemovedItems != null)
            {
                foreach (DateTime item in e.RemovedItems)
                {
                    _boundList.Remove(item);
                }
            }
            // In SingleDate mode the one added date is appended, and then the selection is rebuilt
            // from the whole list.
            if (_calendar.SelectionMode == CalendarSelectionMode.SingleDate && e.AddedItems != null && e.AddedItems.Count == 1)
            {
                _boundList.Add((DateTime)e.AddedItems[0]);
				UpdateCalendarDateSelection();
            }
            if (_calendar.SelectionMode == CalendarSelectionMode.MultipleRange)
            {
				if (_calendar.SelectedDate.HasValue)
				{
					// The flag is reset only for a date not yet in the list, so clicking a date
					// inside a week or month already added doesn't add it again.
					if(!_boundList.Contains(_calendar.SelectedDate.Value))
						AreDatesSelected = false;

					lock (_lock)
					{
						if (!AreDatesSelected)
						{
							AreDatesSelected = true;
							// DayOfWeek counts Sunday as 0, so offsets 0 to 6 span Sunday to
							// Saturday: for a Wednesday (3), Sunday is 3 days earlier and Saturday
							// 3 days later.
							int dayOfWeek = (int)_calendar.SelectedDate.Value.DayOfWeek;
							var SundayDate = _calendar.SelectedDate.Value.AddDays(0 - dayOfWeek);
							var MondayDate = _calendar.SelectedDate.Value.AddDays(1 - dayOfWeek);
							var TuesdayDate = _calendar.SelectedDate.Value.AddDays(2 - dayOfWeek);
							var WednesdayDate = _calendar.SelectedDate.Value.AddDays(3 - dayOfWeek);
							var ThursdayDate = _calendar.SelectedDate.Value.AddDays(4 - dayOfWeek);
							var FridayDate = _calendar.SelectedDate.Value.AddDays(5 - dayOfWeek);
							var SaturdayDate = _calendar.SelectedDate.Value.AddDays(6 - dayOfWeek);

							_boundList.Add(SundayDate);
							_boundList.Add(MondayDate);
							_boundList.Add(TuesdayDate);
							_boundList.Add(WednesdayDate);
							_boundList.Add(ThursdayDate);
							_boundList.Add(FridayDate);
							_boundList.Add(SaturdayDate);
							UpdateCalendarDateSelection();
						}
					}
				}
            }
			if (_calendar.SelectionMode == CalendarSelectionMode.SingleRange)
			{
				if (_calendar.SelectedDate.HasValue)
				{
					if (!_boundList.Contains(_calendar.SelectedDate.Value))
						AreDatesSelected = false;

					lock (_lock)
					{
						if (!AreDatesSelected)
						{
							AreDatesSelected = true;
							// Adds every day from the 1st to the last of the selected date's
							// month, so a leap-year February gives 29 entries.
							int month = _calendar.SelectedDate.Value.Month;
							int year = _calendar.SelectedDate.Value.Year;
							var daysInMonth = DateTime.DaysInMonth(year, month);
							for (int index = 1; index <= daysInMonth; index++)
							{
								_boundList.Add(new DateTime(year, month, index));
							}
							UpdateCalendarDateSelection();
						}
					}
				}
			}
			// List notifications are restored for later changes made outside this handler.
			if (incc != null)
				incc.CollectionChanged += OnDataBoundCollectionChanged;
        }
    }
}
