/*
 * Maps a patient's advance-directive header, whose id is taken from its patient's id, to the
 * ADVANCE_DIRECTIVE table with its child directives.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class PatientAdvanceDirectiveMap : ClassMap<PatientAdvanceDirective>
    {
        public PatientAdvanceDirectiveMap()
        {
            Id(x => x.Id).Column("IEN")
                         .GeneratedBy.Foreign("Patient");

            References(x => x.Patient).Column("PATIENT_NAME");

            // AllDeleteOrphan deletes children dropped from the bag or left behind when the header
            // is deleted; Inverse leaves writing the key to each child.
            HasMany(x => x.AdvanceDirectives)
                .KeyColumn("ADVANCE_DIRECTIVE")
                .Inverse()
                .Cascade.AllDeleteOrphan()
                .LazyLoad()
                .AsBag();

            Table("ADVANCE_DIRECTIVE");
        }
    }
}
