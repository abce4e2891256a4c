/*
 * Keeps every automapped convention for BranchOfService, except that its Code property is read
 * from and written to the ABBREVIATION column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class BranchOfServiceOverride : IAutoMappingOverride<BranchOfService>
    {
        public void Override(AutoMapping<BranchOfService> mapping)
        {
            mapping.Map(x => x.Code).Column("ABBREVIATION");
        }
    }
}
