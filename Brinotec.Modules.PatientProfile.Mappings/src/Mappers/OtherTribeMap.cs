/*
 * Maps a patient's additional tribe entry with its quantum and tribe lookup.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class OtherTribeMap : ClassMap<OtherTribe>
    {
        public OtherTribeMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(
                typeof(CompositeIncrementGenerator),
                m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient")
            );
            Map(x => x.TribeQuantum).Column("QUANTUM");
            // Unlike the tribe lookup, this reference has no NotFound.Ignore, so a missing patient
            // row is not quietly turned into null.
            References(x => x.Patient).Column("PATIENT").ForeignKey();
            References(x => x.Tribe).Column("OTHER_TRIBE").NotFound.Ignore();

            Table("OTHER_TRIBE_9000001C9000001_43");
        }
    }
}
