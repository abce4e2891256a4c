/*
 * Adjusts the automapped AdtProvider entity: it reads from the NEW_PERSON table and overrides the
 * column and conversion for two properties, leaving the rest to automapping conventions.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using NHIbernateExtensions = Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdtProviderOverride : IAutoMappingOverride<AdtProvider>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdtProvider> mapping)
        {
            // PROVIDER_KEY is stored as zero or one; ZeroOneType turns it into the IsProvider
            // flag.
            mapping.Map(x => x.IsProvider).Column("PROVIDER_KEY").CustomType(typeof(NHIbernateExtensions.ZeroOneType));
            // No custom type is given here, so the value converts by the property's own type.
            mapping.Map(x => x.GarralinAdc).Column("GARRALIN_ADC");
            mapping.Table("NEW_PERSON");
        }
    }
}
