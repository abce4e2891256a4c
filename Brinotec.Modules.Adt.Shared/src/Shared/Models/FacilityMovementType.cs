/*
 * Facility movement type keyed by a long ID and marked as master data. It carries a number, name,
 * transaction and movement types, flags, a print name, codes and the list of movements it can
 * follow.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;
    using System.Collections.Generic;
    using System.Linq;

    public class FacilityMovementType : Model<long>, IMasterData
    {
        #region Constructor

        public FacilityMovementType()
        {
            this.canOnlyFollowMovements = new List<CanOnlyFollowFacilityMovements>();
        }

        #endregion Constructor

        #region Properties

        public int Number { get; set; }
        public string Name { get; set; }
        public MasMovementTransactionType TransactionType { get; set; }
        public MasMovementType MovementType { get; set; }
        public bool Active { get; set; }
        public bool AskSpecialtyAtMovement { get; set; }
        public string PrintName { get; set; }
        public string GarralinCode { get; set; }
        public string MfiCode { get; set; }

        private IList<CanOnlyFollowFacilityMovements> canOnlyFollowMovements;
        /// <summary>
        /// Each read returns a copy, so assign a whole list to change it. The constructor starts it
        /// empty, and a null assignment makes reads throw.
        /// </summary>
        public List<CanOnlyFollowFacilityMovements> CanOnlyFollowMovements
        {
            get { return this.canOnlyFollowMovements.ToList(); }
            set { this.canOnlyFollowMovements = value; }
        }

        #endregion Properties
    }
}
