/*
 * Maps the read-only MedicareSuffix lookup, taking its Name from the CODE column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class MedicareSuffixOverride : IAutoMappingOverride<MedicareSuffix>
    {
        public void Override(AutoMapping<MedicareSuffix> mapping) {
            mapping.ReadOnly();
            // Id and the table name stay as the automapper derives them.
            mapping.Map(x => x.Name).Column("CODE");
        }
    }
}
