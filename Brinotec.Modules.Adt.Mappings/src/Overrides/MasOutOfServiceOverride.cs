/*
 * Maps the MasOutOfService lookup entity onto table MAS_OUTOFSERVICE, with Code taken from NUMBER
 * and Name from REASON; its identifier and any other members keep the automapping defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class MasOutOfServiceOverride : IAutoMappingOverride<MasOutOfService>
    {
        public void Override(AutoMapping<MasOutOfService> mapping)
        {
            mapping.Table("MAS_OUTOFSERVICE");
            mapping.Map(x => x.Code).Column("NUMBER");
            mapping.Map(x => x.Name).Column("REASON");
        }

    }
}
