namespace Brinotec.Modules.Adt.Resources {
    /// <summary>
    ///   The ADT validation messages. {0} is the field and {1} the value it is compared with, where the caller passes them; the others use FluentValidation's own placeholders. Strings in ValidationResources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ValidationResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValidationResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brinotec.Modules.Adt.Resources.ValidationResources", typeof(ValidationResources).Assembly);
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
        ///   Looks up a localized string similar to {PropertyName} is required..
        /// </summary>
        internal static string RequiredField {
            get {
                return ResourceManager.GetString("RequiredField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {PropertyName} is required and must have between {MinLength} and {MaxLength} characters..
        /// </summary>
        internal static string RequiredStringRange {
            get {
                return ResourceManager.GetString("RequiredStringRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {PropertyName} must have between {MinLength} and {MaxLength} characters..
        /// </summary>
        internal static string StringRange {
            get {
                return ResourceManager.GetString("StringRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be between {1} and today..
        /// </summary>
        internal static string DateRangeLessToday {
            get {
                return ResourceManager.GetString("DateRangeLessToday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} should be in the format of {1}..
        /// </summary>
        internal static string MatchesValidationFormat {
            get {
                return ResourceManager.GetString("MatchesValidationFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be earlier than {1}..
        /// </summary>
        internal static string ValueEarlierThan {
            get {
                return ResourceManager.GetString("ValueEarlierThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be earlier than or equal to {1}..
        /// </summary>
        internal static string ValueEarlierThanOrEqualTo {
            get {
                return ResourceManager.GetString("ValueEarlierThanOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be later than {1}..
        /// </summary>
        internal static string ValueLaterThan {
            get {
                return ResourceManager.GetString("ValueLaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be greater than {1}..
        /// </summary>
        internal static string ValueGreaterThan {
            get {
                return ResourceManager.GetString("ValueGreaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be greater than or equal to {1}..
        /// </summary>
        internal static string ValueGreaterThanOrEqualTo {
            get {
                return ResourceManager.GetString("ValueGreaterThanOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be less than {1}..
        /// </summary>
        internal static string ValueLessThan {
            get {
                return ResourceManager.GetString("ValueLessThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be less than or equal to {1}..
        /// </summary>
        internal static string ValueLessThanOrEqualTo {
            get {
                return ResourceManager.GetString("ValueLessThanOrEqualTo", resourceCulture);
            }
        }
    }
}
