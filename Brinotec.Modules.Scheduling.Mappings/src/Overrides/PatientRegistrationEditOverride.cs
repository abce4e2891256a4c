/*
 * Maps PatientRegistrationEdit to its scheduling parameters code table during automapping, so each
 * stored CODE loads as Id and its matching MEANING loads as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class PatientRegistrationEditOverride : IAutoMappingOverride<PatientRegistrationEdit>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientRegistrationEdit> mapping)
        {
            mapping.Table("GARRALIN_SCHEDULING_PARAMETERS_SOC_PATIENT_REGISTRATION_EDIT");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
