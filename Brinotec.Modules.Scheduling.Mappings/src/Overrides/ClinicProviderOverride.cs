/*
 * Maps ClinicProvider rows of PROVIDER_44C44_1, storing DefaultProvider through ZeroOneType and
 * loading Provider as a many-to-one reference.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.Scheduling.Models;

    public class ClinicProviderOverride : IAutoMappingOverride<ClinicProvider>
    {
        public void Override(AutoMapping<ClinicProvider> mapping)
        {
            mapping.Map(x => x.DefaultProvider).Column("DEFAULT_PROVIDER")
                .CustomType(typeof(ZeroOneType));

            // A provider value with no matching row loads as a null Provider rather than failing
            // the whole load.
            mapping.References(x => x.Provider)
                .NotFound.Ignore();

            mapping.Table("PROVIDER_44C44_1");
        }
    }
}
