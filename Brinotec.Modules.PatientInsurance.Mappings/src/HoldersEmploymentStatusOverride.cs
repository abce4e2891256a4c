/*
 * Maps the HoldersEmploymentStatus lookup onto a code/meaning table: Id from CODE, Name from
 * MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class HoldersEmploymentStatusOverride : IAutoMappingOverride<HoldersEmploymentStatus>
    {
        public void Override(AutoMapping<HoldersEmploymentStatus> mapping) {
            // Read-only, so NHibernate does not persist changes made to loaded instances.
            mapping.ReadOnly();
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("POLICY_HOLDER_SOC_HOLDERS_EMPLOYMENT_STATUS");
        }
    }
}
