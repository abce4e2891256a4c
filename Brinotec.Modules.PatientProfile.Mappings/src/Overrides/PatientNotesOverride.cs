/*
 * Binds PatientNotes to a table in a named schema, keyed by RowId, with one note text per row
 * linked to its patient.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientNotesOverride : IAutoMappingOverride<PatientNotes>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientNotes> mapping)
        {
            mapping.Table("AG_PATIENT_NOTES");
            mapping.Id(x => x.ID).Column("RowId");
            // This reference has no NotFound.Ignore, unlike the other patient links in these
            // overrides, so a missing patient row is not quietly turned into null.
            mapping.References(x => x.Patient).Column("PATIENT");
            mapping.Map(x => x.Notes).Column("NOTE");
            mapping.Schema("BMW_BSF_VW");
        }
    }
}
