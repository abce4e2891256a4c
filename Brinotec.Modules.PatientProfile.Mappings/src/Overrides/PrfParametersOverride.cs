/*
 * Overrides three PrfParameters properties so that each is read through a custom NHibernate type
 * instead of the default mapping for its property type.
 */
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Models;

    public class PrfParametersOverride : IAutoMappingOverride<PrfParameters>
    {
        public void Override(AutoMapping<PrfParameters> mapping)
        {
            mapping.Map(x => x.PrfHl7UpdateStatusActive).Column("PRF_HL7_UPDATE_STATUS").CustomType(typeof(ZeroOneType));
            // This one uses CacheDateTimeType, unlike the activation date below, which uses
            // CacheDateType.
            mapping.Map(x => x.PrfHl7RetransmitDateTime).Column("PRF_HL7_RETRANSMIT_DATETIME").CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.PrfSoftwareActivationDate).CustomType(typeof(CacheDateType));
        }
    }
}
