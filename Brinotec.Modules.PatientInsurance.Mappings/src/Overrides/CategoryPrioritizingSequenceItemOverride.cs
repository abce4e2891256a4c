/*
 * Maps CategoryPrioritizingSequenceItem read-only over AG_SEQUENCE_VIEW, one row per item keyed by
 * IEN, and reports the view's name and version through IViewDefinition.
 * CategoryPrioritizingSequenceOverride reads its GroupItems from this same view by PATIENT,
 * EFFECTIVE_DATE_OF_PRIORITY and CATEGORY, so those columns tie rows here to a group.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Models;

    public class CategoryPrioritizingSequenceItemOverride : IAutoMappingOverride<CategoryPrioritizingSequenceItem>,
                                                            IViewDefinition
    {
        public const string ViewName = "AG_SEQUENCE_VIEW";

        public void Override(AutoMapping<CategoryPrioritizingSequenceItem> mapping)
        {
            mapping.ReadOnly();
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");

            mapping.Id(x => x.ID).Column("IEN");
            // PatientId holds the raw PATIENT value as a plain property, not as a reference to a
            // patient entity.
            mapping.Map(x => x.PatientId)
                   .Column("PATIENT");

            mapping.Map(x => x.Insurer)
                   .CustomType<NullStringType>();

            mapping.Map(x => x.InsurerName)
                   .CustomType<NullStringType>();

            // This is a work around because the category is not always being populated.
            mapping.References(x => x.Category)
                   .NotFound.Ignore();

            // All three dates go through CacheDateType, and their column names come from the
            // automapping conventions.
            mapping.Map(x => x.EffectiveDateOfPriority)
                   .CustomType<CacheDateType>();

            mapping.Map(x => x.EligBeginDate)
                   .CustomType<CacheDateType>();

            mapping.Map(x => x.EligEndDate)
                   .CustomType<CacheDateType>();

            mapping.Map(x => x.PolicyNumber)
                   .CustomType<NullStringType>();

            // A Plan or EnteredBy key with no matching row loads as null instead of throwing, just
            // as Category does above.
            mapping.References(x => x.Plan)
                   .NotFound.Ignore();

            mapping.References(x => x.EnteredBy)
                   .NotFound.Ignore();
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
