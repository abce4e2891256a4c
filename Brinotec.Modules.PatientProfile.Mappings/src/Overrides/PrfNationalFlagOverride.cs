namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Infrastructure.NHIbernateExtensions;
    using Models;

    /// <summary>
    /// National flags; Status is a 0/1 column, as for local flags and the flag's class map.
    /// </summary>
    public class PrfNationalFlagOverride : IAutoMappingOverride<PrfNationalFlag>
    {
        public void Override(AutoMapping<PrfNationalFlag> mapping)
        {
            mapping.Table("PRF_NATIONAL_FLAG");
            mapping.Map(x => x.Status).CustomType(typeof(ZeroOneType));
        }
    }
}
