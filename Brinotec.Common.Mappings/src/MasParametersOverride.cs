/*
 * Sets the MAS_PARAMETERS table and routes RestrictPatientRecordAccess through ZeroOneType. All
 * other properties keep the automapper's conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Overrides
{
    public class MasParametersOverride : IAutoMappingOverride<MasParameters>
    {
        public void Override(AutoMapping<MasParameters> mapping)
        {
            mapping.Table("MAS_PARAMETERS");
            mapping.Map(x => x.RestrictPatientRecordAccess).CustomType(typeof (ZeroOneType));
        }
    }
}
