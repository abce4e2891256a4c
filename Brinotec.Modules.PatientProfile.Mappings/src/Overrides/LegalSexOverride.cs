/*
 * Maps the LegalSex lookup onto a code/meaning table. CODE is the identifier and MEANING fills
 * Name, the same shape as the AccessTheWebFrom lookup.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class LegalSexOverride : IAutoMappingOverride<LegalSex>
    {
        public void Override(AutoMapping<LegalSex> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("LEGAL_SEX_9000001C9000001_9201_SOC_LEGAL_SEX");
        }
    }
}
