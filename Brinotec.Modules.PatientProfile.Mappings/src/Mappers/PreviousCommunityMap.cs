/*
 * Maps PreviousCommunity entities to the PREVIOUS_COMMUNITY table, building row ids with a custom
 * generator keyed on the move date and patient, and keeping IEN and the patient link out of
 * updates after insert.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class PreviousCommunityMap : ClassMap<PreviousCommunity>
    {
        public PreviousCommunityMap()
        {
            // The generator receives property names as strings, so renaming DateMoved or Patient
            // on the entity means updating these parameters.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof(CompositeDateGenerator), m => m.AddParam("dateProperty", "DateMoved").AddParam("keyProperty", "Patient"));
            Map(x => x.IEN).Column("IEN").CustomType<CacheInternalDateType>().Not.Update();
            Map(x => x.DateMoved).Column("DATE_MOVED").CustomType<CacheDateType>();
            Map(x => x.DateAddedToFile).Column("DATE_ADDED_TO_FILE").CustomType<CacheDateType>();
            References(x => x.Community).Column("COMMUNITY_OF_RESIDENCE").NotFound.Ignore();
            References(x => x.Patient).Column("PATIENT").Not.Update();
            Table("PREVIOUS_COMMUNITY_9000001C9000001_51");
        }

    }
}
