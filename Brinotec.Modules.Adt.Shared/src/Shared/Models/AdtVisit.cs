/*
 * Visit keyed by a string ID that refers to its patient by ID and counts dependent entries.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class AdtVisit : Model<string>
    {
        #region Properties

        public string PatientId { get; set; }
        public int DependentEntryCount { get; set; }

        #endregion Properties
    }
}
