namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The system parameters override.
    /// </summary>
    public class SystemParametersOverride : IAutoMappingOverride<SystemParameters>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<SystemParameters> mapping)
        {
            // The column is stored in seconds, so LockOutTime is in seconds too; a value of 300
            // means five minutes.
            mapping.Map(x => x.LockOutTime).Column("DEFAULT_TIMEDREAD_SECONDS");
            mapping.Table("KERNEL_SYSTEM_PARAMETERS");
        }
    }
}
