/*
 * Discharge status keyed by a long ID, with a code, short and full descriptions and a nullable
 * Reserved flag.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class DischargeStatus : Model<long>
    {
        #region Properties

        public string Code { get; set; }
        public string ShortDescription { get; set; }
        public bool? Reserved { get; set; }
        public string Description { get; set; }

        #endregion Properties
    }
}
