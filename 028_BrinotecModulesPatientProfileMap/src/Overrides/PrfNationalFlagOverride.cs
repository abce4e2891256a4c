namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Models;

    /// <summary>
    /// Only the table name differs from the automapping defaults.
    /// </summary>
    public class PrfNationalFlagOverride : IAutoMappingOverride<PrfNationalFlag>
    {
        public void Override(AutoMapping<PrfNationalFlag> mapping)
        {
            mapping.Table("PRF_NATIONAL_FLAG");
        }
    }
}
