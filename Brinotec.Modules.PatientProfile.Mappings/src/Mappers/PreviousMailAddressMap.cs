/*
 * Maps a patient's earlier mailing addresses, each stamped with the date it changed. Each holds
 * street lines, city, state, zip and residence phone, and is keyed by a RowId from a custom
 * generator.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class PreviousMailAddressMap : ClassMap<PreviousMailAddress>
    {
        public PreviousMailAddressMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m =>
            {
                m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient");
            });

            Map(x => x.DateChanged).Column("DATE_CHANGED").CustomType<CacheDateType>();
            // The three street lines go through NullStringType; city, zip and phone use the
            // default string mapping.
            Map(x => x.StreetLine1).Column("STREET_ADDRESS_LINE_1__111").CustomType<NullStringType>();
            Map(x => x.StreetLine2).Column("STREET_ADDRESS_LINE_2__112").CustomType<NullStringType>();
            Map(x => x.StreetLine3).Column("STREET_ADDRESS_LINE_3__113").CustomType<NullStringType>();
            Map(x => x.City).Column("CITY__114");
            Map(x => x.ZipCode).Column("ZIP_CODE__116");
            Map(x => x.ResidencePhone).Column("PHONE_NUMBER_RESIDENCE__131");

            References(x => x.State).Column("STATE__115").Fetch.Select().NotFound.Ignore();
            // Unlike State, Patient has no NotFound.Ignore, so a PATIENT value with no matching
            // row raises an error when the association is resolved.
            References(x => x.Patient).Column("PATIENT");

            Table("PREVIOUS_MAIL_ADDRESSES_9000001C9000001_83");
        }
    }
}
