/*
 * Reference-data entry for an admission type, with a string Id, code, name and Inactive flag.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class AdmissionTypeUb04 : IReferenceData
    {
        #region Properties

        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Inactive { get; set; }

        #endregion Properties
    }
}
