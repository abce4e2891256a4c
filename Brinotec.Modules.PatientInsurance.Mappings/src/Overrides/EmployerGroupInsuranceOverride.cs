/*
 * Maps EmployerGroupInsurance to the EMPLOYER_GROUP_INSURANCE table and attaches its visit types
 * as a one-to-many collection whose child rows point back through a key column named like this
 * table.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class EmployerGroupInsuranceOverride : IAutoMappingOverride<EmployerGroupInsurance>
    {
        public void Override(AutoMapping<EmployerGroupInsurance> mapper)
        {
            mapper.Table("EMPLOYER_GROUP_INSURANCE");

            mapper.Id(x => x.ID)
                .Column("IEN");

            mapper.Map(x => x.GroupName)
                .Column("GROUP_NAME");

            mapper.Map(x => x.GroupNumber)
                .Column("GROUP_NUMBER");

            // NHibernate reads and writes the camel-case backing field instead of the property,
            // and loads the collection with a separate select.
            mapper.HasMany(x => x.VisitTypes)
                .KeyColumn("EMPLOYER_GROUP_INSURANCE")
                .Access.CamelCaseField()
                .Fetch.Select();
        }
    }
}
