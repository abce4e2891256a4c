/*
 * Links a patient to an additional tribe and its quantum. The quantum is kept as free text with no
 * format checked, and every value is set through plain properties.
 */
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class OtherTribe
    {
        public OtherTribe()
        {
        }

        #region Object Properties

        public virtual string Id { get; set; }
        public virtual Tribe Tribe { get; set; }
        public virtual string TribeQuantum { get; set; }
        public virtual Patient Patient { get; set; }

        #endregion

    }
}
