/*
 * Exposes a fixed version label and a beta flag through instance properties.
 */
namespace Brinotec.Infrastructure.Constants
{
    public class ApplicationVersion
    {       
        /// <summary>
        /// Because this is a const, its value is copied into any referencing assembly at compile
        /// time, so those assemblies must be rebuilt for a change to reach them; Version reads it
        /// at run time here.
        /// </summary>
        public const string version = "BPRM V3.0.8";
        public string Version
        {
            get
            {
                return version;
            }
        }

        public bool IsBetaBuild
        {
            get
            {
                return false;
            }
        }
    }
}
