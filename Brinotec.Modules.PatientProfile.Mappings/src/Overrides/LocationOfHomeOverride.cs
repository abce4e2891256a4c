/*
 * Maps PatientsLocationOfHome onto a table in the BMW_BSF_VW schema, keyed by RowId and linked to
 * its patient through the PATIENT column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class LocationOfHomeOverride : IAutoMappingOverride<PatientsLocationOfHome>
    {
        public void Override(AutoMapping<PatientsLocationOfHome> mapping)
        {
            mapping.Table("LOCATION_OF_HOME_9000001C9000001_12");
            mapping.Id(x => x.ID).Column("RowId");
            // This patient reference has no NotFound.Ignore, so a PATIENT key without a matching
            // row raises an error when the patient is loaded.
            mapping.References(x => x.Patient).Column("PATIENT");
            mapping.Map(x => x.Location).Column("LOCATION_OF_HOME");
            mapping.Schema("BMW_BSF_VW");
        }
    }
}
