/*
 * Person keyed by a string ID, with a name, an IsProvider flag and a GarralinAdc value.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class AdtProvider : Model<string>
    {
        #region Properties

        public string Name { get; set; }
        public bool IsProvider { get; set; }
        public string GarralinAdc { get; set; }

        #endregion Properties
    }
}
