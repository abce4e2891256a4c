/*
 * Division record keyed by a long ID, holding a name, an institution and a GarralinAdtParameters
 * settings object.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;
    using Brinotec.Common.Models;

    public class AdtMedicalCenterDivision : Model<long>
    {
        #region Constructor

        /// <summary>
        /// Parameters starts as a fresh object, so reads only meet null if a caller assigns null.
        /// </summary>
        public AdtMedicalCenterDivision()
        {
            this.Parameters = new GarralinAdtParameters();
        }

        #endregion Constructor

        #region Properties

        public string Name { get; set; }
        public Institution Institution { get; set; }
        public GarralinAdtParameters Parameters { get; set; }

        #endregion Properties
    }
}
