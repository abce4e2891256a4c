/*
 * Holds one ward's flags and authorized bed counts per category, linked to its ward location and
 * its authorization dates. CreateWardDefinition fills every count and marks the ward active.
 * ChangeWardDefinition overwrites the same counts and flags but leaves the active state alone, so
 * editing a ward never reactivates or inactivates it. InactivateReactivateWard is the method that
 * changes that state after creation. The WardLocation back-pointer is set by
 * WardLocationEntity.CreateWardLocation, not by any method here.
 */
#region

using System.Collections.Generic;
using Brinotec.Infrastructure.Domain;

#endregion

namespace Brinotec.Modules.Adt.Domain.Domain {
    public class WardDefinitionEntity : Entity<long> {
        /// <summary>
        /// The list starts empty so that a new instance has a non-null collection to add dates to.
        /// </summary>
        public WardDefinitionEntity() {
            AuthorizationDates = new List<AuthorizationDateEntity>();
        }

        public virtual string Abbreviation { get; set; }
        /// <summary>
        /// Nullable, so null is a third state besides true and false: CreateWardDefinition stores
        /// false, while InactivateReactivateWard can store null.
        /// </summary>
        public virtual bool? Inactive { get; set; }
        public virtual bool IcuScuWard { get; set; }
        // Number of authorized ICU/SCU beds that exist
        public virtual int NumberOfIcuScuBeds { get; set; }
        public virtual int NumberOfPcuBeds { get; set; }
        public virtual bool ProgressiveCareUnit { get; set; }

        public virtual int NumberOfAdultMedicalBeds { get; set; }
        public virtual int NumberOfAdultSurgicalBeds { get; set; }

        public virtual int NumberOfPediatricMedicalBeds { get; set; }
        public virtual int NumberOfPediatricSurgicalBeds { get; set; }

        public virtual int NumberOfObstetricBeds { get; set; }
        /// <summary>
        /// Filled from the newbornBeds parameter in both the create and change methods.
        /// </summary>
        public virtual int NumberOfNewbordBeds { get; set; }

        public virtual int NumberOfTuberculosisBeds { get; set; }
        public virtual int NumberOfSubstanceAbuseBeds { get; set; }
        public virtual int NumberOfMentalHealthBeds { get; set; }


        // 1:1 pointer to ward location file
        public virtual WardLocationEntity WardLocation { get; set; }
        // authorized beds (new version of file 42DATE)
        public virtual IList<AuthorizationDateEntity> AuthorizationDates { get; set; }

        /// <summary>
        /// The parameter order differs from the property order, so callers must match arguments by
        /// position carefully. For example, icuScuBeds comes after mentalHealthBeds. Counts are
        /// stored as given, with no range checks.
        /// </summary>
        public virtual void CreateWardDefinition(string abbreviation, bool icuScuWard, bool progressiveCareUnit, int adultMedicalBeds,
                                         int pediatricMedicalBeds, int obstetricBeds,
                                         int tuberculosisBeds, int substanceAbuseBeds, int mentalHealthBeds, int icuScuBeds, int pcuBeds, int adultSurgicalBeds, int pediatricSurgicalBeds, int newbornBeds)
        {
            Abbreviation = abbreviation;
            IcuScuWard = icuScuWard;
            Inactive = false;
            ProgressiveCareUnit = progressiveCareUnit;
            NumberOfAdultMedicalBeds = adultMedicalBeds;
            NumberOfPediatricMedicalBeds = pediatricMedicalBeds;
            NumberOfObstetricBeds = obstetricBeds;
            NumberOfTuberculosisBeds = tuberculosisBeds;
            NumberOfSubstanceAbuseBeds = substanceAbuseBeds;
            NumberOfMentalHealthBeds = mentalHealthBeds;
            NumberOfIcuScuBeds = icuScuBeds;
            NumberOfPcuBeds = pcuBeds;
            NumberOfAdultSurgicalBeds = adultSurgicalBeds;
            NumberOfPediatricSurgicalBeds = pediatricSurgicalBeds;
            NumberOfNewbordBeds = newbornBeds;
        }

        /// <summary>
        /// Same assignments as CreateWardDefinition minus Inactive, so the current active state
        /// survives the edit. WardLocation and AuthorizationDates are not touched.
        /// </summary>
        public virtual void ChangeWardDefinition(string abbreviation, bool icuScuWard, bool progressiveCareUnit, int adultMedicalBeds,
                                         int pediatricMedicalBeds, int obstetricBeds,
                                         int tuberculosisBeds, int substanceAbuseBeds, int mentalHealthBeds, int icuScuBeds, int pcuBeds, int adultSurgicalBeds, int pediatricSurgicalBeds, int newbornBeds)
        {
            Abbreviation = abbreviation;
            IcuScuWard = icuScuWard;
            ProgressiveCareUnit = progressiveCareUnit;
            NumberOfAdultMedicalBeds = adultMedicalBeds;
            NumberOfPediatricMedicalBeds = pediatricMedicalBeds;
            NumberOfObstetricBeds = obstetricBeds;
            NumberOfTuberculosisBeds = tuberculosisBeds;
            NumberOfSubstanceAbuseBeds = substanceAbuseBeds;
            NumberOfMentalHealthBeds = mentalHealthBeds;
            NumberOfIcuScuBeds = icuScuBeds;
            NumberOfPcuBeds = pcuBeds;
            NumberOfAdultSurgicalBeds = adultSurgicalBeds;
            NumberOfPediatricSurgicalBeds = pediatricSurgicalBeds;
            NumberOfNewbordBeds = newbornBeds;
        }

        /// <summary>
        /// Stores the value as given, including null, without comparing it to the current state.
        /// </summary>
        public virtual void InactivateReactivateWard(bool? inactive) {
            Inactive = inactive;
        }
    }
}
