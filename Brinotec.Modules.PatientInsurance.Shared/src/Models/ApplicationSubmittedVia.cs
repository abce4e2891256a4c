/*
 * Reference data listing the ways an application can be submitted, served as the lookup list
 * ModuleConfiguration registers under route "ApplicationSubmittedVia".
 */
using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// How an application was submitted.
    /// </summary>
    public class ApplicationSubmittedVia : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
