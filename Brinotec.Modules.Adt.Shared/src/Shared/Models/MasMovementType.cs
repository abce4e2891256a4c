/*
 * Defines a movement type. It records the transaction kind, which questions to ask at movement
 * time, the absence and Asih flags, whether it may follow an admission, and which movements it may
 * follow.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class MasMovementType : Brinotec.Common.Model<long>
    {
		/// <summary>
		/// Named long constants. Because they are compile-time constants, their values are copied
		/// into any code that uses them, so changing one requires those callers to be rebuilt.
		/// </summary>
		public const long TransferIn = 9L;

		public const long TransferOut = 10L;

		public const long ProviderSpecialtyChange = 20L;

		public const long InterwardTransfer = 4L;

		public const long Death = 12L;

        /// <summary>
        /// Backing list for CanOnlyFollowMovements; it starts empty.
        /// </summary>
        private System.Collections.Generic.IList<Brinotec.Modules.Adt.Shared.Models.CanOnlyFollowMasMovements> canOnlyFollowMovements;
        public MasMovementType()
        {
            this.canOnlyFollowMovements = new System.Collections.Generic.List<Brinotec.Modules.Adt.Shared.Models.CanOnlyFollowMasMovements>();
        }

        public int EntryNumber { get; set; }

        public string Name { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.MasMovementTransactionType TransactionType { get; set; }

        public bool AskSpecialtyAtMovement { get; set; }

        public bool AskFacilityOnMovement { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.ModuleGeneratedOrSelected ModuleGeneratedOrSelectable { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.PtfDischargeCode PtfDischargeCode { get; set; }

        public string Description { get; set; }

        public bool AbsenceMovement { get; set; }

        public bool CanMovementFollowAdmission { get; set; }

        public bool AsihMovement { get; set; }

        /// <summary>
        /// Returns a copy on each read, so entries must be changed by assigning a whole list. The
        /// setter stores the given list itself.
        /// </summary>
        public System.Collections.Generic.List<Brinotec.Modules.Adt.Shared.Models.CanOnlyFollowMasMovements> CanOnlyFollowMovements
        {
            get
            {
                return this.canOnlyFollowMovements.ToList();
            }
            set
            {
                this.canOnlyFollowMovements = value;
            }
        }
    }
}
