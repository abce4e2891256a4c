/*
 * Maps SpecialtyService onto the MAS_SERVICE table, reading each service's code and name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class SpecialtyServiceOverride : IAutoMappingOverride<SpecialtyService>
    {
        public void Override(AutoMapping<SpecialtyService> mapper)
        {
            mapper.Table("MAS_SERVICE");
            // The identifier and Code share the CODE column, so two services can't have the same
            // code.
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("NAME");
        }
    }
}
