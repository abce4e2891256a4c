/*
 * Maps ResourceEligibility onto a view in the BMW_BSF_VW schema and exposes the view's name and
 * version 1.0.0 through IViewDefinition.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientInsurance.Models;
using Version = Brinotec.Infrastructure.Version;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class ResourceEligibilityOverride : IAutoMappingOverride<ResourceEligibility>, IViewDefinition
    {
        public void Override(AutoMapping<ResourceEligibility> mapping)
        {
            mapping.Table("AG_RESOURCE_ELIGIBILITY_VIEW");
            mapping.Schema("BMW_BSF_VW");
        }

        public string Name => "AG_RESOURCE_ELIGIBILITY_VIEW";

        public Version Version => new Version (1, 0, 0);
    }
}
