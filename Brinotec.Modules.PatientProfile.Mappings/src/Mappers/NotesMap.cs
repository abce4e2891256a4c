/*
 * Exposes one column of the PATIENT table as Notes, keyed by the patient IEN, giving one Notes per
 * patient row.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientProfile.Domain.Domain;
namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class NotesMap : ClassMap<Notes>
    {
        public NotesMap()
        {
            Table("PATIENT");

            Id(x => x.Id).Column("IEN");
            Map(x => x.Note).Column("ADDITIONAL_REGISTRATION_INFO ");
        }
    }
}
