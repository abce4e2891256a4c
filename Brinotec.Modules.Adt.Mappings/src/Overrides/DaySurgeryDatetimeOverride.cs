/*
 * Maps the DaySurgeryDatetime entity onto its table through a Fluent NHibernate automapping
 * override, naming a column for each property. Date columns are converted through CacheDateType,
 * flag columns through YesNullType, and four lookups are many-to-one references. The DAY_SURGERY
 * column is also the key that DaySurgeryOverride uses for its DaySurgeryDatetimes collection.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class DaySurgeryDatetimeOverride : IAutoMappingOverride<DaySurgeryDatetime>
    {
        // ReSharper disable once FunctionComplexityOverflow
        public void Override(AutoMapping<DaySurgeryDatetime> mapper)
        {
            mapper.Table("DAY_SURGERY_DATETIME_9009012c9009012_01");
            mapper.Id(x => x.ID).Column("RowId");

            // Mapped as a plain value rather than a reference, so this side holds only the parent
            // key; navigation to the parent exists only through the collection on DaySurgery.
            mapper.Map(x => x.DaySurgery).Column("DAY_SURGERY");
            mapper.Map(x => x.DaySurgeryDate).Column("DAY_SURGERY_DATETIME").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.Procedure).Column("PROCEDURE1");
            mapper.Map(x => x.Diagnosis).Column("DIAGNOSIS");
            // NotFound.Ignore makes NHibernate load the reference as null when the column holds a
            // key with no matching row, instead of throwing; the three references below behave the
            // same.
            mapper.References(x => x.WardLocation).Column("WARD_LOCATION").NotFound.Ignore();
            mapper.References(x => x.RoomBed).Column("ROOMBED").NotFound.Ignore();
            mapper.References(x => x.Specialty).Column("SPECIALTY").NotFound.Ignore();
            mapper.References(x => x.Provider).Column("PROVIDER").NotFound.Ignore();
            mapper.Map(x => x.InterviewComments).Column("INTERVIEW_COMMENTS");
            mapper.Map(x => x.ReleaseDatetime).Column("RELEASE_DATETIME").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.Los).Column("LOS");
            mapper.Map(x => x.DatetimeToObservation).Column("DATETIME_TO_OBSERVATION").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.ExtendedStayLos).Column("EXTENDED_STAY_LOS");
            mapper.Map(x => x.PatientAdmitted).Column("PATIENT_ADMITTED").CustomType(typeof(YesNullType));
            mapper.Map(x => x.SurgeryCancelled).Column("SURGERY_CANCELLED").CustomType(typeof(YesNullType));
            mapper.Map(x => x.NoShow).Column("NOSHOW").CustomType(typeof(YesNullType));
            mapper.Map(x => x.MedicaidNumber).Column("MEDICAID_NUMBER");
            mapper.Map(x => x.Unescorted).Column("UNESCORTED").CustomType(typeof(YesNullType));
            mapper.Map(x => x.PostOpComments).Column("POSTOP_COMMENTS");
        }
    }
}
