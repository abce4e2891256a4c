/*
 * Maps AlternateResource onto a read-only database view and also describes that view through
 * IViewDefinition. Name returns the same ViewName constant that the mapping uses as its table, so
 * the two cannot diverge. Child eligibilities are found by their PARENT_ID column.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.NHIbernateExtensions;

    using Brinotec.Modules.PatientInsurance.Models;

    public class AlternateResourceOverride : IAutoMappingOverride<AlternateResource>, IViewDefinition
    {
        public const string ViewName = "AG_ALTERNATE_RESOURCE_VIEW";

        public void Override(AutoMapping<AlternateResource> mapping)
        {
            mapping.ReadOnly();

            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");

            // The identifier is read through the CompositeId custom type rather than as a plain
            // column value.
            mapping.Id(x => x.ID).CustomType<CompositeId>();

            mapping.HasMany(x => x.Eligibilities).KeyColumn("PARENT_ID").Access.CamelCaseField();

            // Active and Status get no column, so they are never loaded from or saved to the view.
            mapping.IgnoreProperty(x => x.Active);
            mapping.IgnoreProperty(x => x.Status);
        }

        public string Name
        {
            get { return ViewName; }
        }

        public Version Version
        {
            // A new Version instance is built on every read.
            get { return new Version(3, 0, 0); }
        }
    }
}
