namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The patient override.
    /// </summary>
    public class PatientOverride : IAutoMappingOverride<Patient>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Patient> mapping)
        {
            // A read-only cache strategy rejects modifications of cached instances, so patients
            // should be treated as read-only once loaded.
            mapping.Cache.ReadOnly();
            
            // The table name differs from the class name and must be given explicitly.
            mapping.Table("VA_PATIENT");
        }
    }
}
