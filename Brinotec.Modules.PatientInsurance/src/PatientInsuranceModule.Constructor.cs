/*
 * Gives this Prism module class a public parameterless constructor whose body does nothing.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

namespace Brinotec.Modules.PatientInsurance
{
    public partial class PatientInsuranceModule : IModule
    {
        /// <summary>
        /// Public and parameterless, so the module can be created without passing any arguments.
        /// </summary>
        public PatientInsuranceModule()
        {
        }
    }
}
