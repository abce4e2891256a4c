/*
 * Holds the scheduling configuration shown on an edit screen: option lists for pickers, and the
 * chosen values as nullable or plain numbers, flags and string ids. Each value setter stores the
 * new value, raises a change notification for that property and then re-runs validation through
 * the validator assigned in the constructor, while the three list setters only notify. Choosing a
 * clinic provider also updates CanSetDefault, whose setter notifies and validates again.
 * BeginTracking, Dirty and Valid expose the base class's dirty tracking and validation to callers
 * that save or discard the edit.
 */
using System.Collections.Generic;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Adds no state handling of its own beyond the fields below; change notification, validation
    /// and dirty tracking come from EditViewModel.
    /// </summary>
    public class SchedulingConfigViewModel : EditViewModel
    {
        /// <summary>
        /// The three list fields hold selectable options, kept apart from the single chosen values
        /// stored in the fields that follow.
        /// </summary>
        private List<ReferenceData> displayIncrementsPerHourList;
        private List<ClinicProvider> providers;
        private List<ReferenceData> clinicServiceCategoryList;
        /// <summary>
        /// Nullable numbers and flags can be left unset (null), while the plain int and bool fields
        /// start at 0 or false when nothing is assigned.
        /// </summary>
        private int? lengthOfAppointment;
        private int hourClinicDisplayBegins;
        private string displayIncrementsPerHourId;
        private int? maxOverbooksPerDay;
        private int? allowableConsecutiveNoShows;
        private int? maxDaysForFutureBooking;
        private int? startTimeForAutoRebook;
        private bool? variableAppointmentLength;
        private bool? askForCheckInCheckOutTime;
        private bool? scheduleOnHolidays;
        private bool? requiredXrayFilms;
        private bool collateralVisits;
        private bool canSetDefault;
        private ClinicProvider seletedClinicProvider;
        private bool isAddingClinicProvider;
        private int waitingPeriodForNoShows;
        private bool createVisitAtCheckin;
        private bool visitProviderRequired;
        private string clinicServiceCategoryId;

        public SchedulingConfigViewModel()
        {
            // Assigned before any setter can run on a view model built here, so every Validate
            // call from a setter has this validator in place.
            Validator = new SchedulingConfigViewModelValidator();

            ShouldCloseOnDivisionChange = false;
        }

        /// <summary>
        /// List setters raise change notification but never call Validate, so replacing the options
        /// does not re-check the values already chosen.
        /// </summary>
        public List<ReferenceData> DisplayIncrementsPerHourList
        {
            get { return displayIncrementsPerHourList; }
            set
            {
                displayIncrementsPerHourList = value;
                RaisePropertyChanged(() => DisplayIncrementsPerHourList);
            }
        }

        public List<ClinicProvider> Providers
        {
            get { return providers; }
            set
            {
                providers = value;
                RaisePropertyChanged(() => Providers);
            }
        }

        public List<ReferenceData> ClinicServiceCategoryList
        {
            get { return clinicServiceCategoryList; }
            set
            {
                clinicServiceCategoryList = value;
                RaisePropertyChanged(() => ClinicServiceCategoryList);
            }
        }

        /// <summary>
        /// Null is accepted here without complaint; whether an unset length is valid is left to the
        /// validator, which runs right after the notification.
        /// </summary>
        public int? LengthOfAppointment
        {
            get { return lengthOfAppointment; }
            set
            {
                lengthOfAppointment = value;
                RaisePropertyChanged(() => LengthOfAppointment);
                Validate();
            }
        }

        /// <summary>
        /// Unlike most numeric settings this one is not nullable, so an unloaded screen reads 0
        /// rather than null.
        /// </summary>
        public int HourClinicDisplayBegins
        {
            get { return hourClinicDisplayBegins; }
            set
            {
                hourClinicDisplayBegins = value;
                RaisePropertyChanged(() => HourClinicDisplayBegins);
                Validate();
            }
        }

        /// <summary>
        /// The chosen increment is stored as a string id; nothing in this class checks it against
        /// DisplayIncrementsPerHourList.
        /// </summary>
        public string DisplayIncrementsPerHourId
        {
            get { return displayIncrementsPerHourId; }
            set
            {
                displayIncrementsPerHourId = value;
                RaisePropertyChanged(() => DisplayIncrementsPerHourId);
                Validate();
            }
        }

        public int? MaxOverbooksPerDay
        {
            get { return maxOverbooksPerDay; }
            set
            {
                maxOverbooksPerDay = value;
                RaisePropertyChanged(() => MaxOverbooksPerDay);
                Validate();
            }
        }

        public int? AllowableConsecutiveNoShows
        {
            get { return allowableConsecutiveNoShows; }
            set
            {
                allowableConsecutiveNoShows = value;
                RaisePropertyChanged(() => AllowableConsecutiveNoShows);
                Validate();
            }
        }

        public int? MaxDaysForFutureBooking
        {
            get { return maxDaysForFutureBooking; }
            set
            {
                maxDaysForFutureBooking = value;
                RaisePropertyChanged(() => MaxDaysForFutureBooking);
                Validate();
            }
        }

        public int? StartTimeForAutoRebook
        {
            get { return startTimeForAutoRebook; }
            set
            {
                startTimeForAutoRebook = value;
                RaisePropertyChanged(() => StartTimeForAutoRebook);
                Validate();
            }
        }

        public bool? VariableAppointmentLength
        {
            get { return variableAppointmentLength; }
            set
            {
                variableAppointmentLength = value;
                RaisePropertyChanged(() => VariableAppointmentLength);
                Validate();
            }
        }

        public bool? AskForCheckInCheckOutTime
        {
            get { return askForCheckInCheckOutTime; }
            set
            {
                askForCheckInCheckOutTime = value;
                RaisePropertyChanged(() => AskForCheckInCheckOutTime);
                Validate();
            }
        }

        public bool? ScheduleOnHolidays
        {
            get { return scheduleOnHolidays; }
            set
            {
                scheduleOnHolidays = value;
                RaisePropertyChanged(() => ScheduleOnHolidays);
                Validate();
            }
        }

        public bool? RequiredXrayFilms
        {
            get { return requiredXrayFilms; }
            set
            {
                requiredXrayFilms = value;
                RaisePropertyChanged(() => RequiredXrayFilms);
                Validate();
            }
        }

        public bool CollateralVisits
        {
            get { return collateralVisits; }
            set
            {
                collateralVisits = value;
                RaisePropertyChanged(() => CollateralVisits);
                Validate();
            }
        }

        /// <summary>
        /// Written by the SelectedClinicProvider setter as well as directly, and validates on every
        /// write, so each provider selection also triggers a validation pass.
        /// </summary>
        public bool CanSetDefault
        {
            get { return canSetDefault; }
            set
            {
                canSetDefault = value;
                RaisePropertyChanged(()=>CanSetDefault);
                Validate();
            }
        }

        /// <summary>
        /// The backing field name is used as it stands; the public property is the one bindings and
        /// callers see.
        /// </summary>
        public ClinicProvider SelectedClinicProvider
        {
            get { return seletedClinicProvider; }
            set 
            { 
                seletedClinicProvider = value;
                RaisePropertyChanged(() => SelectedClinicProvider);
                // Runs after SelectedClinicProvider is notified, so a listener reacting to that
                // notification still sees the previous CanSetDefault. Example: selecting a
                // provider raises SelectedClinicProvider, then CanSetDefault becomes true, is
                // notified and Validate runs once; clearing the selection to null sets it false
                // the same way.
                CanSetDefault = value != null;
            }
        }

        /// <summary>
        /// Plain flag, but its setter still validates, so switching into or out of adding a
        /// provider re-runs the validator.
        /// </summary>
        public bool IsAddingClinicProvider
        {
            get { return isAddingClinicProvider; }
            set 
            { 
                isAddingClinicProvider = value;
                RaisePropertyChanged(() => IsAddingClinicProvider);
                Validate();
            }
        }

        /// <summary>
        /// Non-nullable like HourClinicDisplayBegins, so it defaults to 0 when never set.
        /// </summary>
        public int WaitingPeriodForNoShows
        {
            get { return waitingPeriodForNoShows; }
            set
            {
                waitingPeriodForNoShows = value;
                RaisePropertyChanged(() => WaitingPeriodForNoShows);
                Validate();
            }
        }

        public bool CreateVisitAtCheckin
        {
            get { return createVisitAtCheckin; }
            set
            {
                createVisitAtCheckin = value;
                RaisePropertyChanged(()=>CreateVisitAtCheckin);
                Validate();
            }
        }

        public bool VisitProviderRequired
        {
            get { return visitProviderRequired; }
            set
            {
                visitProviderRequired = value;
                RaisePropertyChanged(() => VisitProviderRequired);
                Validate();
            }
        }

        /// <summary>
        /// Validation runs on this id change just as on the numeric settings, so an unset or
        /// changed category is re-checked immediately.
        /// </summary>
        public string ClinicServiceCategoryId
        {
            get { return clinicServiceCategoryId; }
            set
            {
                clinicServiceCategoryId = value;
                RaisePropertyChanged(()=>ClinicServiceCategoryId);
                Validate();
            }
        }

        /// <summary>
        /// Values assigned before this call come before dirty tracking starts, so load the settings
        /// first and call this afterwards, or the loaded values are set before the tracked state
        /// begins rather than after it.
        /// </summary>
        public void BeginTracking()
        {
            BeginDirtyTracking();
        }

        /// <summary>
        /// Returns the base IsDirty value unchanged; it is meaningful only after BeginTracking has
        /// been called.
        /// </summary>
        public bool Dirty()
        {
            return IsDirty;
        }

        /// <summary>
        /// Runs Validate again rather than returning a stored result, so callers get the outcome
        /// for the current values even if nothing was set since the last check.
        /// </summary>
        public bool Valid()
        {
            return Validate();
        }
    }
}
