/*
 * Maps ResourceSequenceItem as a read-only entity over the AG_ALTERNATE_RESOURCE_DETAIL_VIEW view
 * in the BMW_BSF_VW schema, keyed by ROWID. It also reports that view's name and version through
 * IViewDefinition. The FluentNHibernate automapper calls Override to adjust the mapping it derives
 * from the class. Properties given no Column() keep the column names that the automapping
 * conventions produce.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Models;

    public class AlternateResourceDetailOverride : IAutoMappingOverride<ResourceSequenceItem>,
                                                   IViewDefinition
    {
        public const string ViewName = "AG_ALTERNATE_RESOURCE_DETAIL_VIEW";

        public void Override(AutoMapping<ResourceSequenceItem> mapping)
        {
            // ReadOnly marks the class immutable, so NHibernate tracks no changes to loaded rows
            // and issues no updates for them.
            mapping.ReadOnly();
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");

            mapping.Id(x => x.ID).Column("ROWID");

            mapping.Map(x => x.Insurer)
                   .CustomType<NullStringType>();

            // NotFound.Ignore makes a patient key with no matching row load as a null Patient
            // instead of failing the whole load; Plan below behaves the same way.
            mapping.References(x => x.Patient)
                   .NotFound.Ignore();

            mapping.Map(x => x.InsurerName)
                   .CustomType<NullStringType>();

            mapping.References(x => x.Plan)
                   .NotFound.Ignore();

            mapping.Map(x => x.PolicyNumber)
                   .CustomType<NullStringType>();

            mapping.Map(x => x.PolicyHolder)
                   .CustomType<NullStringType>();

            mapping.Map(x => x.RecordPtr)
                   .CustomType<NullStringType>();

            mapping.Map(x => x.Coverage)
                   .Column("COVERAGE")
                   .CustomType<NullStringType>();

            // The view's START_DATE and END_DATE columns fill the eligibility dates, and both are
            // converted through CacheDateType.
            mapping.Map(x => x.EligBeginDate)
                   .Column("START_DATE")
                   .CustomType<CacheDateType>();

            mapping.Map(x => x.EligEndDate)
                   .Column("END_DATE")
                   .CustomType<CacheDateType>();

            // These properties exist on the class but are excluded here. The automapper then
            // expects no view columns for them, and NHibernate leaves them unset on loaded items.
            mapping.IgnoreProperty(x => x.Category);
            mapping.IgnoreProperty(x => x.EnteredBy);
            mapping.IgnoreProperty(x => x.Priority);
            mapping.IgnoreProperty(x => x.EffectiveDateOfPriority);
            mapping.IgnoreProperty(x => x.DateOfEntry);
            mapping.IgnoreProperty(x => x.Active);
            mapping.IgnoreProperty(x => x.SequenceName);
            mapping.IgnoreProperty(x => x.PriorityKey);
            mapping.IgnoreProperty(x => x.PartDInsurerName);
        }

        public string Name
        {
            get
            {
                return ViewName;
            }
        }

        /// <summary>
        /// The view definition reports this as its version, 3.0.0, alongside Name.
        /// </summary>
        public Version Version
        {
            get
            {
                return new Version(3, 0, 0);
            }
        }
    }
}
