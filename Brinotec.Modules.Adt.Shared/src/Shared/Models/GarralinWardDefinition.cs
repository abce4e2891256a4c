/*
 * Ward definition keyed by a long ID, with a name, abbreviation, nullable Inactive flag, ICU/SCU
 * and progressive-care settings, per-category bed counts and dated bed authorizations.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;
    using Brinotec.Common.Models;
    using System.Collections.Generic;
    using System.Linq;

    public class GarralinWardDefinition : Model<long>
    {
        #region Constructor

        public GarralinWardDefinition()
        {
            this.authorizationDates = new List<AuthorizationDate>();
        }

        #endregion Constructor

        #region Properties

        public string Ward { get; set; }
        public string Abbreviation { get; set; }
        public bool? Inactive { get; set; }
        public bool IcuScuWard { get; set; }
        /// <summary>
        /// Bed counts are independent ints. Nothing sums them or checks them against IcuScuWard or
        /// ProgressiveCareUnit.
        /// </summary>
        public int NumberOfIcuScuBeds { get; set; }
        public int NumberOfPcuBeds { get; set; }
        public bool ProgressiveCareUnit { get; set; }
        public int NumberOfAdultMedicalBeds { get; set; }
        public int NumberOfAdultSurgicalBeds { get; set; }
        public int NumberOfPediatricMedicalBeds { get; set; }
        public int NumberOfPediatricSurgicalBeds { get; set; }
        public int NumberOfObstetricBeds { get; set; }
        public int NumberOfNewbordBeds { get; set; }
        public int NumberOfTuberculosisBeds { get; set; }
        public int NumberOfSubstanceAbuseBeds { get; set; }
        public int NumberOfMentalHealthBeds { get; set; }

        private IList<AuthorizationDate> authorizationDates;
        /// <summary>
        /// Each read returns a copy, so add authorizations by assigning a whole list. The list
        /// starts empty, and a null assignment makes reads throw.
        /// </summary>
        public List<AuthorizationDate> AuthorizationDates
        {
            get { return this.authorizationDates.ToList(); }
            set { this.authorizationDates = value; }
        }

        #endregion Properties
    }
}
