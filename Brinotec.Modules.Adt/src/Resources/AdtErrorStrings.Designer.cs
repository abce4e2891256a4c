namespace Brinotec.Modules.Adt.Resources {
    /// <summary>
    ///   The ADT error messages, looked up by name: the server's error codes (ResponseCode) and the module's own notices. Strings in AdtErrorStrings.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AdtErrorStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AdtErrorStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brinotec.Modules.Adt.Resources.AdtErrorStrings", typeof(AdtErrorStrings).Assembly);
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
        ///   Looks up a localized string similar to The room-bed is occupied..
        /// </summary>
        internal static string RoomBedIsOccupied {
            get {
                return ResourceManager.GetString("RoomBedIsOccupied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The room-bed could not be found..
        /// </summary>
        internal static string RoomBedNotFound {
            get {
                return ResourceManager.GetString("RoomBedNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The patient is currently admitted..
        /// </summary>
        internal static string PatientIsCurrentlyAdmitted {
            get {
                return ResourceManager.GetString("PatientIsCurrentlyAdmitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The movement could not be found; it may have been changed by another user..
        /// </summary>
        internal static string PatientMovementNotFound {
            get {
                return ResourceManager.GetString("PatientMovementNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PCC data entry is required..
        /// </summary>
        internal static string PCCDataEntryIsRequired {
            get {
                return ResourceManager.GetString("PCCDataEntryIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The patient is deceased..
        /// </summary>
        internal static string PatientIsDeceased {
            get {
                return ResourceManager.GetString("PatientIsDeceased", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The patient has a temporary health record number..
        /// </summary>
        internal static string PatientHasTemporaryChartNumber {
            get {
                return ResourceManager.GetString("PatientHasTemporaryChartNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The admission date is before the patient's previous discharge..
        /// </summary>
        internal static string AdmissionDateTimeIsBeforePreviousDischarge {
            get {
                return ResourceManager.GetString("AdmissionDateTimeIsBeforePreviousDischarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A room-bed with this name already exists..
        /// </summary>
        internal static string RoomBedAlreadyCreated {
            get {
                return ResourceManager.GetString("RoomBedAlreadyCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The movement could not be cancelled..
        /// </summary>
        internal static string CancelMovementFailed {
            get {
                return ResourceManager.GetString("CancelMovementFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A ward with this name already exists..
        /// </summary>
        internal static string WardNameTaken {
            get {
                return ResourceManager.GetString("WardNameTaken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The change could not be saved..
        /// </summary>
        internal static string DatabaseError {
            get {
                return ResourceManager.GetString("DatabaseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The record is being edited by another user. Try again later..
        /// </summary>
        internal static string LockingException {
            get {
                return ResourceManager.GetString("LockingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The change does not satisfy the business rules..
        /// </summary>
        internal static string BusinessRulesNotSatisfied {
            get {
                return ResourceManager.GetString("BusinessRulesNotSatisfied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Temporary Health Record Number.
        /// </summary>
        internal static string PatientHasTempHrnTitle {
            get {
                return ResourceManager.GetString("PatientHasTempHrnTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The patient has a temporary health record number. Assign a permanent one before admitting the patient..
        /// </summary>
        internal static string PatientHasTempHrnBody {
            get {
                return ResourceManager.GetString("PatientHasTempHrnBody", resourceCulture);
            }
        }
    }
}
