/*
 * Adjusts the automapped Ethnicity entity so that Code is read from the HL7_VALUE column and
 * Inactive from INACTIVE through ZeroOneType; its other members keep the automapping conventions.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientProfile.Models;

    public class EthnicityOverride : IAutoMappingOverride<Ethnicity>
    {
        public void Override(AutoMapping<Ethnicity> mapping)
        {
            mapping.Map(x => x.Code).Column("HL7_VALUE");
            mapping.Map(x => x.Inactive).Column("INACTIVE").CustomType(typeof(ZeroOneType));
        }
    }
}
