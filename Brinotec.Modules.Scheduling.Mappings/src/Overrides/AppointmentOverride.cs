/*
 * Maps Appointment onto the BSDX_APPOINTMENT_VIEW view in schema BMW_BSF_VW and reports that
 * view's name and version through IViewDefinition. Dates go through the Cache date types. The
 * patient and clinic appear both as raw ids and as entity references. The two entry-clerk
 * references go through non-public members.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using System.Data.SqlTypes;
    using FluentNHibernate;
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using FluentNHibernate.Mapping;
    using FluentNHibernate.MappingModel.Collections;
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.Scheduling.Models;

    public class AppointmentOverride : IAutoMappingOverride<Appointment>, IViewDefinition
    {
        /// <summary>
        /// BSDX_APPOINTMENT_VIEW (BMXI SD Appointment View).
        /// </summary>
        public const string ViewName = "BSDX_APPOINTMENT_VIEW";

        public void Override(AutoMapping<Appointment> mapping)
        {
            mapping.Map(x => x.AppointmentDateTime).CustomType(typeof(CacheInternalDateTimeType));
            mapping.Map(x => x.CheckedIn).CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.CheckedOut).CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.CheckInEntered).CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.CheckOutEntered).CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.NoShowCancelDateTime).CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.ScheduledOn)
                .Column("DATE_APPOINTMENT_MADE")
                .CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.OverBook).CustomType(typeof(OverbookNullStringType));

            // PatientId and Patient both read PATIENT; keeping both read-only stops NHibernate
            // from writing that column twice, which it rejects as a repeated column.
            mapping.Map(x => x.PatientId)
                .Column("PATIENT")
                .ReadOnly();
            mapping.Map(x => x.ClinicId)
                .Column("CLINIC")
                .ReadOnly();
            // With no Column call, the foreign-key column name comes from the automapping
            // conventions; Not.Nullable adds a not-null constraint.
            mapping.References(x => x.Clinic).Not.Nullable();
            // Reveal.Member reaches the non-public member patientEntryClerk by its name as a
            // string, so the compiler does not catch a rename of that member.
            mapping.References(Reveal.Member<Appointment, Person>("patientEntryClerk"))
                .Column("Patient_Entry_Clerk");
            mapping.References(Reveal.Member<Appointment, Person>("appEntryClerk"))
                .Column("App_Entry_Clerk");
            mapping.References(x => x.Patient)
                .Column("PATIENT")
                .ReadOnly();
            mapping.IgnoreProperty(x => x.ScheduledBy); // Handled via 'appEntryClerk'.

            // NotFound.Ignore loads a CHECK_IN_USER value that has no matching row as a null
            // CheckInUser instead of throwing.
            mapping.References(x => x.CheckInUser).Column("CHECK_IN_USER").NotFound.Ignore();

            // BrinotecStatus has no column and is excluded.
            mapping.IgnoreProperty(x => x.BrinotecStatus);

            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");
        }

        #region IViewDefinition

        public string Name
        {
            get
            {
                return ViewName;
            }
        }

        public Version Version
        {
            get
            {
                return new Version(1, 0, 0);
            }
        }

        #endregion
    }
}
