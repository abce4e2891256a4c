/*
 * Points the auto-mapped AdmissionDischargeSummary entity at the PATIENT_MOVEMENT table, and
 * leaves its id and columns to the automapping conventions.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdmissionDischargeSummaryOverride : IAutoMappingOverride<AdmissionDischargeSummary>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdmissionDischargeSummary> mapping)
        {
            mapping.Table("PATIENT_MOVEMENT");
        }
    }
}
