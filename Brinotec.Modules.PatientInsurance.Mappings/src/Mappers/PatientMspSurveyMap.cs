/*
 * Maps a patient's Medicare secondary payer survey to MSP_PATIENT: two dates, a yes/no flag and
 * three references to other rows.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using NHibernate.Type;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class PatientMspSurveyMap : ClassMap<PatientMspSurvey>
    {
        public PatientMspSurveyMap()
        {
            Table("MSP_PATIENT");
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.DateSurveyGiven).Column("DATE_SURVEY_GIVEN").CustomType(typeof (CacheDateType));
            Map(x => x.SignatureDate).Column("SIGNATURE_DATE").CustomType(typeof (CacheDateType));
            // Fetch.Select loads the reason with its own query instead of a join; a dangling key
            // yields null rather than an exception.
            References(x => x.MedicareSecondaryReason).Column("MEDICARE_SECONDARY_REASON").Fetch.Select().NotFound.Ignore();
            // NHibernate's YesNoType stores the boolean as a 'Y' or 'N' character in MSP_PATIENT.
            Map(x => x.IsMspPatient).Column("MSP_PATIENT").CustomType(typeof (YesNoType));
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            References(x => x.WhoCompletedTheForm).Column("WHO_COMPLETED_THE_FORM").Fetch.Select().NotFound.Ignore();
        }
    }
}
