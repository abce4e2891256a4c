/*
 * Points PrfLocalFlagHistory at PRF_LOCAL_FLAG_HISTORY and fixes the names of two columns; its
 * other members follow the automapping conventions.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Models;

    public class PrfLocalFlagHistoryOverride : IAutoMappingOverride<PrfLocalFlagHistory>
   	{
   		public void Override(AutoMapping<PrfLocalFlagHistory> mapping)
   		{
   			mapping.Table("PRF_LOCAL_FLAG_HISTORY");
   			mapping.Map(x => x.FlagEditDateTime).Column("FLAG_EDIT_DATETIME");
   			// An ENTEREDEDITED_BY value that has no matching row loads as a null EnteredEditedBy.
   			mapping.References(x => x.EnteredEditedBy).Column("ENTEREDEDITED_BY").NotFound.Ignore();
   		}
   	}
}
