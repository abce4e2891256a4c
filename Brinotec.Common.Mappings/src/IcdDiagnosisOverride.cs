namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The icd diagnosis override.
    /// </summary>
    public class IcdDiagnosisOverride : IAutoMappingOverride<IcdDiagnosis>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<IcdDiagnosis> mapping)
        {
            // Name, Inactive and Description are excluded from the mapping, so they are neither
            // loaded nor saved.
            mapping.IgnoreProperty(x => x.Name);
            // Only Code is persisted, stored in CODE_NUMBER.
            mapping.Map(x => x.Code).Column("CODE_NUMBER");
            mapping.IgnoreProperty(x => x.Inactive);
            mapping.IgnoreProperty(x => x.Description);
        }
    }
}
