/*
 * String keys that name each of the scheduling module's views, covering blocks, appointments,
 * waiting lists, slot search, reports, configuration and holidays. Every value equals its
 * constant's own name, so code can refer to a view through the constant instead of retyping the
 * literal. Because these are const, their values are copied into each calling assembly at build
 * time, so changing one requires rebuilding every assembly that uses it.
 */
namespace Brinotec.Modules.Scheduling.Constants
{
    public static class SchedulingViewNames
    {
        public const string ScheduleBlockView = "ScheduleBlockView";
        public const string ScheduleAppointmentView = "ScheduleAppointmentView";
        public const string ClinicWaitingListView = "ClinicWaitingListView";
        public const string CreateAppointmentView = "CreateAppointmentView";
        public const string PatientAppointmentsView = "PatientAppointmentsView";
        public const string ResourceAppointmentsView = "ResourceAppointmentsView";
        public const string ResourceScheduleView = "ResourceScheduleView";
        public const string ScheduleFilterView = "ScheduleFilterView";
        public const string ScheduleNavigationView = "ScheduleNavigationView";
        public const string AddToWaitingListView = "AddToWaitingListView";
        public const string CancelAppointmentView = "CancelAppointmentView";
        public const string CheckInAppointmentView = "CheckInAppointmentView";
        public const string CheckOutAppointmentView = "CheckOutAppointmentView";
        public const string NoShowAppointmentView = "NoShowAppointmentView";
        /// <summary>
        /// The only key without the View suffix; its value still matches its name.
        /// </summary>
        public const string SchedulingReportViewer = "SchedulingReportViewer";
        public const string SearchSlotView = "SearchSlotView";
        public const string ReScheduleAppointmentView = "ReScheduleAppointmentView";
        public const string BulkCancellationView = "BulkCancellationView";
        public const string AppointmentDetailView = "AppointmentDetailView";
        public const string EditWaitingListItemView = "EditWaitingListItemView";
        public const string SchedulerGroupView = "SchedulerGroupView";
        public const string AvailabilityConfigurationView = "AvailabilityConfigurationView";
        public const string CreateClinicView = "CreateClinicView";
        public const string SchedulingConfigurationEditView = "SchedulingConfigurationEditView";
        public const string SchedulingHolidayEditView = "SchedulingHolidayEditView";
        public const string SchedulingFederalHolidayEditView = "SchedulingFederalHolidayEditView";
    }
}
