/*
 * Keeps HospitalLocation's default table and columns but tolerates dangling references and drops
 * Active from persistence.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class HospitalLocationOverride : IAutoMappingOverride<HospitalLocation>
    {
        public void Override(AutoMapping<HospitalLocation> mapping)
        {
            // With NotFound.Ignore, a Division or Institution key that has no matching row loads
            // as null instead of throwing.
            mapping.References(x => x.Division).NotFound.Ignore();
            mapping.References(x => x.Institution).NotFound.Ignore();
            mapping.IgnoreProperty(x => x.Active);
        }
    }
}
