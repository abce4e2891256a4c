/*
 * Maps the movement transaction type lookup onto MAS_MOVEMENT_TRANSACTION_TYPE, keyed by ROWID.
 * Code and Name are both read from the NAME column, so they hold the same value after load.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class MasMovementTransactionTypeOverride:IAutoMappingOverride<MasMovementTransactionType>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<MasMovementTransactionType> mapper)
        {
            mapper.Table("MAS_MOVEMENT_TRANSACTION_TYPE");
            mapper.Id(x => x.Id).Column("ROWID"); 
            mapper.Map(x => x.Code).Column("NAME");
            mapper.Map(x => x.Name).Column("NAME");  

        }
    }
}
