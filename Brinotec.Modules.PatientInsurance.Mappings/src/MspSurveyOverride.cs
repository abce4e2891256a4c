/*
 * Maps MspSurvey onto the MSP_PATIENT table with three lookups that load as null when their key
 * matches no row, plus a flag column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class MspSurveyOverride : IAutoMappingOverride<MspSurvey>
    {
        public void Override(AutoMapping<MspSurvey> mapping) {
            mapping.Table("MSP_PATIENT");
            // Plain ID mapping, unlike the CompositeId identifiers used by the injury entities.
            mapping.Id(x => x.ID);

            // Patient and WhoCompletedTheForm take their column names from the conventions.
            mapping.References(x => x.Patient).NotFound.Ignore();
            mapping.References(x => x.MedicareSecondaryReason).Column("MEDICARE_SECONDARY_REASON").NotFound.Ignore();
            mapping.References(x => x.WhoCompletedTheForm).NotFound.Ignore();
            // The MSP_PATIENT column holds the flag and shares its name with the table.
            mapping.Map(x => x.IsMspPatient).Column("MSP_PATIENT");
        }
    }
}
