/*
 * Maps a patient's previous mailing addresses. The plain address fields map to their own columns,
 * and the change date is converted by a custom type. State and patient are references that load as
 * null when their rows are missing.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientAddressHistoryOverride : IAutoMappingOverride<PatientAddressHistory>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientAddressHistory> mapping)
        {
            // DateChanged goes through CacheDateType instead of the default mapping, so that type
            // converts between the stored value and the property.
            mapping.Map(x => x.DateChanged).Column("DATE_CHANGED").CustomType(typeof(CacheDateType));
            mapping.Map(x => x.StreetLine1).Column("STREET_ADDRESS_LINE_1__111");
            mapping.Map(x => x.StreetLine2).Column("STREET_ADDRESS_LINE_2__112");
            mapping.Map(x => x.StreetLine3).Column("STREET_ADDRESS_LINE_3__113");
            mapping.Map(x => x.City).Column("CITY__114");
            mapping.Map(x => x.ZipCode).Column("ZIP_CODE__116");
            mapping.Map(x => x.ResidencePhone).Column("PHONE_NUMBER_RESIDENCE__131");

            // Address has no column, so NHibernate never reads or writes it, and any value it
            // holds must come from code outside this mapping.
            mapping.IgnoreProperty(x => x.Address);

            // A state or patient key with no matching row gives a null reference rather than an
            // exception.
            mapping.References(x => x.State).Column("STATE__115").NotFound.Ignore();
            mapping.References(x => x.Patient).Column("PATIENT").NotFound.Ignore();

            mapping.Table("PREVIOUS_MAIL_ADDRESSES_9000001C9000001_83");
        }
    }
}
