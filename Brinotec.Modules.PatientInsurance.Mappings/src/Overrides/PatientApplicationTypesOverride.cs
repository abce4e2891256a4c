/*
 * Maps PatientApplicationType onto its table, keyed by Code, and caches its instances in the
 * second-level cache.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class PatientApplicationTypesOverride : IAutoMappingOverride<PatientApplicationType>
    {
        public void Override(AutoMapping<PatientApplicationType> mapping)
        {
            // The identifier property here is Code, stored in RowId, not a property named Id.
            mapping.Id(x => x.Code).Column("RowId");
            mapping.Map(x => x.Name).Column("APPLICATION_TYPE");
            mapping.Table("PATIENT_APPLICATION_TYPES");
            // The read-write cache strategy lets cached entries be updated when the entity
            // changes.
            mapping.Cache.ReadWrite();
        }
    }
}
