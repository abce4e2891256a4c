/*
 * Sets the table for PrfLocalFlag and routes Status through ZeroOneType.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Infrastructure.NHIbernateExtensions;
    using Models;

    public class PrfLocalFlagOverride : IAutoMappingOverride<PrfLocalFlag>
   	{
   		public void Override(AutoMapping<PrfLocalFlag> mapping)
   		{
   			mapping.Table("PRF_LOCAL_FLAG");
   			// There is no Column call here, so the column name still comes from the automapping
   			// conventions.
   			mapping.Map(x => x.Status).CustomType(typeof(ZeroOneType));
   		}
   	}
}
