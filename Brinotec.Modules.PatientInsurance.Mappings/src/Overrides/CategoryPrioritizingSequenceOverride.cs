/*
 * Maps CategoryPrioritizingSequence read-only over AG_SEQUENCE_EFFECTIVE_DATE_GROUP_VIEW. Each row
 * there is a group identified by patient, effective date of priority and category rather than by a
 * single id. Its GroupItems collection is filled eagerly from AG_SEQUENCE_VIEW, the view that
 * CategoryPrioritizingSequenceItemOverride maps, by matching all three key columns.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Models;

    public class CategoryPrioritizingSequenceOverride : IAutoMappingOverride<CategoryPrioritizingSequence>,
                                                        IViewDefinition
    {
        public const string ViewName = "AG_SEQUENCE_EFFECTIVE_DATE_GROUP_VIEW";

        public void Override(AutoMapping<CategoryPrioritizingSequence> mapping)
        {
            mapping.ReadOnly();
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");

            // The composite key is the patient, the effective date converted by CacheDateType, and
            // the category reference. Within a session, two rows with the same three values count
            // as the same group.
            mapping.CompositeId()
                   .KeyProperty(x => x.PatientId, "PATIENT")
                   .KeyProperty(x => x.EffectiveDateOfPriority, y => y.ColumnName("EFFECTIVE_DATE_OF_PRIORITY").Type(typeof(CacheDateType)))
                   .KeyReference(x => x.Category);

            // DateTimeOfEntry uses CacheDateTimeType, while the priority date uses CacheDateType.
            mapping.Map(x => x.DateTimeOfEntry)
                   .Column("DATE_OF_ENTRY")
                   .CustomType<CacheDateTimeType>();

            mapping.Map(x => x.PatientId)
                   .Column("PATIENT");

            // This is a work around because the category is not always being populated.
            mapping.References(x => x.Category)
                   .NotFound.Ignore();

            mapping.Map(x => x.EffectiveDateOfPriority)
                   .CustomType<CacheDateType>();

            // NHibernate pairs these key columns by position with the parts of the composite id
            // (patient, date, category), so their order must follow the CompositeId above.
            // Not.LazyLoad loads the items together with each group, and CamelCaseField writes
            // them through the backing field.
            mapping.HasMany(x => x.GroupItems)
                   .Schema("BMW_BSF_VW")
                   .Table("AG_SEQUENCE_VIEW")
                   .KeyColumns.Add("PATIENT", "EFFECTIVE_DATE_OF_PRIORITY", "CATEGORY")
                   .Access.CamelCaseField()
                   .Not.LazyLoad();

            // The group's IEN is a plain column: the composite key above identifies the group.
            mapping.Map(x => x.ID).Column("IEN");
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
