namespace Brinotec.Client.Infrastructure.Constants
{
    /// <summary>
    /// Defines region names used throughout the application.
    /// </summary>
    public class RegionNames
    {
        /// <summary>
        /// Prism region names. A view shows up only if the name used for navigation equals the name
        /// set on the region in XAML.
        /// </summary>
        public const string ShellLayoutRegion = "ShellLayoutRegion";

        /// <summary>
        /// Region name for the 'module' navigation section of the shell.
        /// </summary>
        public const string ApplicationUseCaseNavigationRegion = "ApplicationUseCaseNavigationRegion";

        /// <summary>
        /// Region name for the 'header' region of the application layout.
        /// </summary>
        public const string ApplicationHeaderRegion = "ApplicationHeaderRegion";

        /// <summary>
        /// Region name for the 'patient selection' panel in the Patient Functional area.
        /// </summary>
        public const string PatientPanelRegion = "PatientUseCaseRegion";

        /// <summary>
        /// Region name for the main region of the patient use case.
        /// </summary>
        public const string PatientUseCaseRegion = "PatientUseCaseRegion";

        /// <summary>
        /// Region name for the patient banner region of the patient module.
        /// </summary>
        public const string PatientBannerRegion = "PatientBannerRegion";

        /// <summary>
        /// Region name for the ribbon region of the patient module.
        /// </summary>
        public const string PatientRibbonRegion = "PatientRibbonRegion";

        /// <summary>
        /// Region name for the patient workspace region of the patient module.
        /// </summary>
        public const string PatientWorkspaceRegion = "PatientWorkspaceRegion";

        /// <summary>
        /// Region name for the patient profile navigation region of the patient module.
        /// </summary>
        public const string PatientProfileRegion = "PatientProfileRegion";

        /// <summary>
        /// Region name for the patient benefits navigation region of the patient module.
        /// </summary>
        public const string PatientBenefitsRegion = "PatientBenefitsRegion";

        /// <summary>
        /// The regions below have no summary. Their values equal their field names.
        /// </summary>
        public const string ConfigurationUseCaseRegion = "ConfigurationUseCaseRegion";

        public const string PatientRecordFlagUseCaseRegion = "PatientRecordFlagUseCaseRegion";

        public const string PatientAdtRegion = "PatientAdtRegion";
    }
}
