/*
 * Exposes a fixed version string, through both the constant and an instance property, and reports
 * every build as non-beta.
 */
namespace Brinotec.Infrastructure.Constants
{
    /// <summary>
    /// Application Version
    /// </summary>
    public class ApplicationVersion
    {
        /// <summary>
        /// The Version
        /// </summary>
        /// <remarks>Note: when changing the version do not forget to change the version in file 'BrinotecWebAPI\app\app.module.js'</remarks>
        public const string version = "BPRM V3.0.8";

        public string Version
        {
            get { return version; }
        }

        public bool IsBetaBuild
        {
            get { return false; }
        }
    }
}
