/*
 * Reference-data entry for a final A-sheet default, with a string Id, name, code and Inactive
 * flag.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class FinalASheetDefault : IReferenceData
    {
        #region Properties

        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool Inactive { get; set; }

        #endregion Properties
    }
}
