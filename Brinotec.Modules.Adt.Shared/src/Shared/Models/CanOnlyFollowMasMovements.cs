/*
 * Same shape as CanOnlyFollowFacilityMovements: one long movement reference keyed by a string ID.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class CanOnlyFollowMasMovements : Model<string>
    {
        #region Properties

        public long CanOnlyFollowMovements { get; set; }

        #endregion Properties
    }
}
