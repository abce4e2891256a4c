/*
 * Maps the PrfHl7QueryStatus lookup to its code and meaning table: Id comes from CODE, Name from
 * MEANING, and the table is named explicitly.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Models;

    public class PrfHl7QueryStatusOverride : IAutoMappingOverride<PrfHl7QueryStatus>
    {
        public void Override(AutoMapping<PrfHl7QueryStatus> mapping)
        {
            mapping.Table("PRF_PARAMETERS_SOC_PRF_HL7_QUERY_STATUS");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
