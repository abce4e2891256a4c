/*
 * Maps the PreferredReminderMethod lookup entity to PATIENT_SOC_PREFERRED_REMINDER_METHOD, taking
 * the identifier from CODE and the Name from MEANING instead of automapping defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class PreferredReminderMethodOverride : IAutoMappingOverride<PreferredReminderMethod>
    {
        public void Override(AutoMapping<PreferredReminderMethod> mapping)
        {
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");
			mapping.Table("PATIENT_SOC_PREFERRED_REMINDER_METHOD");

        }
    }
}
