/*
 * Maps BenefitCoordinatorCase onto a database view in a separate schema, and exposes that view's
 * name and version through IViewDefinition. Raw patient and assignee ids are loaded as read-only
 * values next to their entity references. Each reference tolerates a missing target row. A case's
 * applications are loaded eagerly, matched on the case's CaseId rather than its primary key.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class BenefitCoordinatorCasesOverride : IAutoMappingOverride<BenefitCoordinatorCase>, IViewDefinition
    {
        public const string ViewName = "AG_BENEFIT_COORDINATOR_CASES_VIEW";

        public void Override(AutoMapping<BenefitCoordinatorCase> mapping)
        {
            mapping.Table(ViewName);
            // The view sits in this schema, so the schema must be set along with the table for
            // queries to resolve it.
            mapping.Schema("BMW_QUASALOR_VW");
            // ReadOnly keeps NHibernate from writing this column on insert or update, so the raw
            // id is only ever loaded.
            mapping.Map(x => x.PatientId).Column("PATIENT").ReadOnly();
            mapping.Map(x => x.AssignedToId).Column("ASSIGNED_TO").ReadOnly();
            // With NotFound.Ignore, a dangling id yields a null reference instead of an exception
            // when the case is loaded.
            mapping.References(x => x.Patient).NotFound.Ignore();
            mapping.References(x => x.AssignedTo).NotFound.Ignore();
            mapping.References(x => x.AssignedBy).NotFound.Ignore();
            mapping.References(x => x.CaseType).NotFound.Ignore();
            mapping.References(x => x.Status).NotFound.Ignore();
            mapping.References(x => x.CompletedBy).NotFound.Ignore();
            // PropertyRef joins CASE_ID in the child rows to the owner's CaseId property rather
            // than its id, and Not.LazyLoad fills the collection together with the case.
            mapping.HasMany(x=>x.CaseApplications)
                .PropertyRef("CaseId")
                .KeyColumn("CASE_ID")
                .Not.LazyLoad()
                .Access.CamelCaseField();
        }

        public string Name { get { return ViewName; } }
        /// <summary>
        /// A new 3.0.0 value is built on every read; there is no stored field.
        /// </summary>
        public Version Version { get { return new Version(3, 0, 0); } }
    }
}
