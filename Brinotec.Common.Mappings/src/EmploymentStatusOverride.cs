namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The employment status override.
    /// </summary>
    public class EmploymentStatusOverride : IAutoMappingOverride<EmploymentStatus>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<EmploymentStatus> mapping)
        {
            // Lookup keyed by CODE, with MEANING as the readable employment status text.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            // The table name is given in lower case, unlike the other mappings.
            mapping.Table("patient_soc_employment_status");
        }
    }
}
