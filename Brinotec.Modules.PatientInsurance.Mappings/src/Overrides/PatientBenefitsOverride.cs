/*
 * Maps PatientBenefits onto the PATIENT table keyed by ROWID, adds two computed dates, and
 * attaches the patient's alternate resources from AG_ALTERNATE_RESOURCE_VIEW. That view's name is
 * also this class's IViewDefinition name, so the definition reported is for the collection's view,
 * not for the PATIENT table.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Models;

    public class PatientBenefitsOverride : IAutoMappingOverride<PatientBenefits>,
                                           IViewDefinition
    {
        public const string ViewName = "AG_ALTERNATE_RESOURCE_VIEW";

        public void Override(AutoMapping<PatientBenefits> mapping)
        {
            mapping.Table("PATIENT");

            mapping.Id(x => x.ID).Column("ROWID");

            mapping.Map(x => x.Name)
                   .Column("NAME_NAME");

            // A formula property is computed on every load and never written. NHibernate qualifies
            // the bare NAME with the alias of the PATIENT row, so each patient gets the latest
            // date from its own rows, or null when it has none. CurrentRoiDate follows the same
            // pattern.
            mapping.Map(x => x.CurrentAobDate)
                   .Formula("(SELECT MAX(aob.ASSIGN_BENEFITS_OBTAINED_DATE) FROM BMW.ASSIGN_BENEFITS_OBTAINED_DATE_9000001C9000001_71 aob Where aob.PATIENT = NAME)")
                   .CustomType<CacheDateType>();

            mapping.Map(x => x.CurrentRoiDate)
                   .Formula("(SELECT MAX(roi.RELEASE_OF_INFORMATION) FROM BMW.RELEASE_OF_INFORMATION_9000001C9000001_03601 roi Where roi.PATIENT = NAME)")
                   .CustomType<CacheDateType>();

            // The view's PATIENT column is matched against the patient's ROWID id. Items are
            // loaded eagerly and stored through the camel-case backing field.
            mapping.HasMany(x => x.AlternateResources)
                   .Schema("BMW_BSF_VW")
                   .Table(ViewName)
                   .KeyColumn("PATIENT")
                   .Access.CamelCaseField()
                   .Not.LazyLoad();
        }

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
                return new Version(3, 0, 0);
            }
        }
    }
}
