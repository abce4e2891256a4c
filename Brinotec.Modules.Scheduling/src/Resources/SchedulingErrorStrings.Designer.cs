namespace Brinotec.Modules.Scheduling.Resources {
    /// <summary>
    ///   The scheduling error messages, looked up by name: the server's error codes
    ///   (ResponseCode) and the schedule's own checks. Strings in SchedulingErrorStrings.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SchedulingErrorStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SchedulingErrorStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brinotec.Modules.Scheduling.Resources.SchedulingErrorStrings", typeof(SchedulingErrorStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected time is not open for booking in this clinic..
        /// </summary>
        internal static string TimeSlotIsNotValid {
            get {
                return ResourceManager.GetString("TimeSlotIsNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected time slot is full..
        /// </summary>
        internal static string TimeSlotIsFull {
            get {
                return ResourceManager.GetString("TimeSlotIsFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The patient already has an appointment at this time..
        /// </summary>
        internal static string PatientHasConflictingAppointments {
            get {
                return ResourceManager.GetString("PatientHasConflictingAppointments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The appointment could not be found; it may have been changed by another user..
        /// </summary>
        internal static string AppointmentNotFound {
            get {
                return ResourceManager.GetString("AppointmentNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are not allowed to change appointments of this clinic..
        /// </summary>
        internal static string UserIsNotPrivileged {
            get {
                return ResourceManager.GetString("UserIsNotPrivileged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The patient is deceased and cannot be scheduled..
        /// </summary>
        internal static string PatientIsDeceased {
            get {
                return ResourceManager.GetString("PatientIsDeceased", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The clinic is already on your list of clinics..
        /// </summary>
        internal static string UserAlreadyAssignedToResource {
            get {
                return ResourceManager.GetString("UserAlreadyAssignedToResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The clinic is not configured for scheduling..
        /// </summary>
        internal static string ClinicIsNotConfigured {
            get {
                return ResourceManager.GetString("ClinicIsNotConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A clinic with this name already exists..
        /// </summary>
        internal static string ClinicAlreadyExists {
            get {
                return ResourceManager.GetString("ClinicAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An appointment cannot be longer than {0} minutes..
        /// </summary>
        internal static string MaxAppointmentLengthExceeded {
            get {
                return ResourceManager.GetString("MaxAppointmentLengthExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum Appointment Length of {0} Minutes Exceeded.
        /// </summary>
        internal static string MaxAppointmentLengthExceededHeader {
            get {
                return ResourceManager.GetString("MaxAppointmentLengthExceededHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The patient has a temporary health record number and cannot be checked in..
        /// </summary>
        internal static string PatientHasTempHrn {
            get {
                return ResourceManager.GetString("PatientHasTempHrn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A schedule block must start today or later..
        /// </summary>
        internal static string ScheduleBlockMustBePresentOrFuture {
            get {
                return ResourceManager.GetString("ScheduleBlockMustBePresentOrFuture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A schedule block cannot span more than one day..
        /// </summary>
        internal static string ScheduleBlockCannotExceedOneDay {
            get {
                return ResourceManager.GetString("ScheduleBlockCannotExceedOneDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The block overlaps appointments of the clinic; cancel or move them first..
        /// </summary>
        internal static string ScheduleBlockError {
            get {
                return ResourceManager.GetString("ScheduleBlockError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Appointments cannot be moved in month view..
        /// </summary>
        internal static string MonthNotAllowed {
            get {
                return ResourceManager.GetString("MonthNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only scheduled appointments can be moved..
        /// </summary>
        internal static string StatusIsNotScheduled {
            get {
                return ResourceManager.GetString("StatusIsNotScheduled", resourceCulture);
            }
        }
    }
}
