/*
 * Maps ServiceSection to SERVICESECTION and names each column explicitly in upper case, because
 * the automapper would otherwise use the property names as column names.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class ServiceSectionOverride : IAutoMappingOverride<ServiceSection>
    {
        public void Override(AutoMapping<ServiceSection> mapping)
        {
            mapping.Map(x => x.Name).Column("NAME");
            mapping.Map(x => x.Abbreviation).Column("ABBREVIATION");
            mapping.Map(x => x.Description).Column("DESCRIPTION");
            mapping.Map(x => x.ScopeOfCare).Column("SCOPE_OF_CARE");

            mapping.Table("SERVICESECTION");
        }
    }
}
