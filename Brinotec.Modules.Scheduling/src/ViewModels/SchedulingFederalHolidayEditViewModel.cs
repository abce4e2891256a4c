/*
 * Popup that adds missing federal holidays for a chosen year. Setting Year queries the server's
 * holidays for that year, and MissingFederalHolidays keeps only the federal holidays whose dates
 * are absent. The default command sends one AddHoliday message per remaining holiday in a single
 * batch. On success it publishes SchedulingHolidayChangedEvent and closes the popup; on failure it
 * shows the error for the first response's code. The years offered are the current year and the
 * four after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Service;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Adds the ten federal holidays of a year, on their observed dates, that the holiday list
    /// lacks (one AddHoliday each, sent together).
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SchedulingFederalHolidayEditViewModel : PopupValidatingViewModel
    {
        /// <summary>
        /// The names in the order AccessBlockUtility.GetFederalHolidaySlots yields the dates.
        /// </summary>
        private static readonly string[] FederalHolidayNames =
            {
                "NEW YEARS DAY", "MARTIN LUTHER KING JR DAY", "PRESIDENTS DAY", "MEMORIAL DAY", "INDEPENDENCE DAY",
                "LABOR DAY", "COLUMBUS DAY", "VETERANS DAY", "THANKSGIVING DAY", "CHRISTMAS DAY"
            };

        /// <summary>
        /// Backing field for Year; its setter reloads the holiday list on every assignment.
        /// </summary>
        private int year;
        private List<Holiday> holidays = new List<Holiday>();
        private string title;

        public SchedulingFederalHolidayEditViewModel()
        {
            Years = Enumerable.Range(DateTime.Today.Year, 5).ToList();
        }

        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged(() => Title); }
        }

        public List<int> Years { get; private set; }

        public int Year
        {
            get { return year; }
            set
            {
                year = value;
                RaisePropertyChanged(() => Year);
                // The reload happens on every set, even when the same year is chosen again.
                LoadHolidays();
            }
        }

        /// <summary>
        /// The federal holidays of the year that are not in the holiday list yet.
        /// </summary>
        public List<Holiday> Holidays
        {
            get { return holidays; }
            set { holidays = value; RaisePropertyChanged(() => Holidays); }
        }

        public override void Initialize(params object[] args)
        {
            Title = "Add Federal Holidays";
            // Setting Year here triggers the first load of the missing holidays.
            Year = DateTime.Today.Year;
        }

        /// <summary>
        /// The year's federal holidays without those whose date the list already holds.
        /// </summary>
        public static List<Holiday> MissingFederalHolidays(int year, IEnumerable<Holiday> existing)
        {
            // Only the date part is compared, so an existing entry on the same day counts as
            // present whatever its name or time. Duplicate existing dates are harmless because a
            // HashSet is used.
            var taken = new HashSet<DateTime>(existing.Select(x => x.DateTime.Date));
            // The index pairs the i-th date with the i-th name. If more than ten dates were
            // yielded, FederalHolidayNames[index] would throw IndexOutOfRangeException.
            return AccessBlockUtility.GetFederalHolidaySlots(year)
                .Select((date, index) => new Holiday { DateTime = date, Name = FederalHolidayNames[index] })
                .Where(x => !taken.Contains(x.DateTime.Date))
                .ToList();
        }

        private void LoadHolidays()
        {
            // The year is copied so the response is matched against the year it was requested for,
            // even if Year changes meanwhile.
            var selectedYear = Year;
            IsBusy = true;
            // ToList gathers every holiday of the response into one list, which is emitted once
            // when the query completes.
            DataQueryService.GetDataItems<Holiday>("FederalHolidays", new[] { "GetHolidaysByYear", selectedYear.ToString() })
                .ToList()
                .Subscribe(
                    list => Holidays = MissingFederalHolidays(selectedYear, list),
                    () => IsBusy = false);
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With nothing missing, the popup closes without sending anything.
            if (Holidays.Count == 0)
            {
                PopupUseCaseService.CloseChildUseCase(this);
                return;
            }

            IsBusy = true;
            var messages = Holidays.Select(x => (IMessage)new AddHoliday { HolidayName = x.Name, HolidayDate = x.DateTime }).ToArray();
            MessageService.Execute(messages).Subscribe(res =>
                {
                    IsBusy = false;
                    // Success or failure is decided from the first response alone.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        EventAggregator.Publish(new SchedulingHolidayChangedEvent());
                        // Closing goes through the UI dispatcher queue.
                        Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                    }
                    else
                    {
                        RaiseErrorNotification(ToString(), SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // Completion is signalled after either outcome.
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
        }

        protected override void ExecuteCancelCommand()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }

        public override string ToString()
        {
            return "Federal Holidays";
        }
    }
}
