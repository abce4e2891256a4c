/*
 * A reference data entry for a NUBC patient status code, with an Id, a code, a name and an
 * inactive flag.
 */
using Brinotec.Common;

namespace Brinotec.Modules.Adt.Shared.Models
{
 
    public class PatientStatusCodeNubc : IReferenceData
    {
        #region Public Properties

		public string Id { get; set; }

		public string Code { get; set; }

		public string Name { get; set; }

		public bool Inactive { get; set; }

        #endregion
    }
}
