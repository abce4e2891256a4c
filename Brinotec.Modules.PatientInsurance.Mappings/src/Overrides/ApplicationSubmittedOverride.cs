/*
 * Maps ApplicationSubmitted to its table, with a StatusDate collection and two lookup references
 * that may point at missing rows.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class ApplicationSubmittedOverride : IAutoMappingOverride<ApplicationSubmitted>
    {
        public void Override(AutoMapping<ApplicationSubmitted> mapping)
        {
            mapping.Table("DATE_APPLICATION_SUBMITTED_9000045_11C9000045_1101");
            // Child rows link back through a column named after this table; Fetch.Select loads
            // them with a separate SELECT, and CamelCaseField makes NHibernate fill the backing
            // field rather than the property.
            mapping.HasMany(x => x.StatusDate)
                .KeyColumn("DATE_APPLICATION_SUBMITTED_9000045_11C9000045_1101")
                .Fetch.Select()
                .Access.CamelCaseField();
            // NotFound.Ignore leaves the reference null when no matching lookup row exists,
            // instead of throwing on load.
            mapping.References(x => x.ApplicationSubmittedVia).NotFound.Ignore();
            mapping.References(x => x.SubmittedBy).NotFound.Ignore();
        }
    }
}
