/*
 * Maps AdtVisit onto VISIT and overrides only two columns: PatientId reads PATIENT_NAME, and
 * DependentEntryCount reads DEPENDENT_ENTRY_COUNT.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdtVisitOverride : IAutoMappingOverride<AdtVisit>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdtVisit> mapping)
        {
            mapping.Table("VISIT");
            mapping.Map(x => x.PatientId).Column("PATIENT_NAME");
            mapping.Map(x => x.DependentEntryCount).Column("DEPENDENT_ENTRY_COUNT");
        }
    }
}
