/*
 * Maps a patient's notice-of-privacy-practices record, which shares its primary key with the
 * Patient it references and stores acknowledgement flags, dates and the entering user.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using NHibernate.Type;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class PrivacyPracticeMap : ClassMap<PrivacyPractice>
    {
        public PrivacyPracticeMap()
        {
            // Foreign generation copies the id from the Patient reference at insert, so the IEN
            // column holds the patient's own key.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");
            Map(x => x.ReceivedByPatient).Column("WAS_NPP_RECD_BY_PATIENT_").CustomType<YesNoType>();
            Map(x => x.ReceivedDate).Column("DATE_03").CustomType<CacheDateType>().Nullable();
            Map(x => x.AcknowledgementSigned).Column("ACKNOWLEDGEMENT_SIGNED_").CustomType<YesNoType>();
            Map(x => x.Reason).Column("REASON").CustomType<NullStringType>();
            Map(x => x.DateOfEntry).Column("DATETIME_OF_ENTRY").CustomType<CacheDateType>().Nullable();
            // Fetch.Select loads the entering user with a separate query rather than a join.
            References(x => x.EnteredBy).Column("ENTERED_BY").Fetch.Select().NotFound.Ignore();
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            Table("Notice_Of_Privacy_Practices");
        }
    }
}
