/*
 * Plugs into FluentNHibernate automapping for PatientsNotes but alters nothing, so the default
 * automapping conventions alone decide how PatientsNotes is persisted.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientsNotesOverride : IAutoMappingOverride<PatientsNotes>
    {
        public PatientsNotesOverride()
        { }

        public void Override(AutoMapping<PatientsNotes> mapping)
        { }
    }
}
