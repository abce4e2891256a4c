/*
 * Maps a patient's internet-access question row and links it both to the patient and to the
 * access-method rows that point back at it through the
 * INTERNET_ACCESS_QUESTION_DATE_9000001C9000001_81 column.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class InternectAccessQuestionDateMap : ClassMap<InternectAccessQuestionDate>
    {
        public InternectAccessQuestionDateMap()
        {
            // The custom generator is given the IEN column and the Patient property as its
            // parameters.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(
                typeof(CompositeIncrementGenerator),
                m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient")
            );
            Map(x => x.CanYouAccessTheInternet).Column("CAN_YOU_ACCESS_THE_INTERNET").CustomType(typeof(ZeroOneType));
            Map(x => x.InternetAccessQuestionDate).Column("INTERNET_ACCESS_QUESTION_DATE").CustomType(typeof(CacheDateType));
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            // Inverse means each method row's own reference writes this key, so set it before
            // saving; saving this parent cascades saves and updates to the methods but not
            // deletes.
            HasMany(x => x.InternetAccessMethod)
                .KeyColumn("INTERNET_ACCESS_QUESTION_DATE_9000001C9000001_81")
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();
            
            Table("INTERNET_ACCESS_QUESTION_DATE_9000001C9000001_81");
        }
    }
}
