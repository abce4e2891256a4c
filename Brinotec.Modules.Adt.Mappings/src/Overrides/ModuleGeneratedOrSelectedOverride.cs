/*
 * Overrides the automapped ModuleGeneratedOrSelected lookup so that it reads from
 * MAS_MOVEMENT_TYPE_SOC_MODULE_GENERATEDSELECTABLE and takes Name from MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class ModuleGeneratedOrSelectedOverride : IAutoMappingOverride<ModuleGeneratedOrSelected>
    {
        public void Override(AutoMapping<ModuleGeneratedOrSelected> mapper)
        {
            mapper.Table("MAS_MOVEMENT_TYPE_SOC_MODULE_GENERATEDSELECTABLE");
            // Id and Code both read the CODE column, so a loaded row carries the same value in
            // each.
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }

}
