/*
 * Maps SequenceCategory to a code/meaning lookup table, using CODE as the identifier and MEANING
 * as Name. Other members follow automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class SequenceCategoryOverride : IAutoMappingOverride<SequenceCategory>
    {
        public void Override(AutoMapping<SequenceCategory> mapping)
        {
            mapping.Table("CATEGORY_PRIORITIZING_SOC_CATEGORY");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
