/*
 * Maps FacilityType onto a code/meaning lookup table, with CODE as the identifier and MEANING as
 * Name, replacing the automapper's default table and column names.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class FacilityTypeOverride : IAutoMappingOverride<FacilityType>
    {
        #region IAutoMappingOverride<FacilityType> Members

        public void Override(AutoMapping<FacilityType> mapping)
        {
            mapping.Table("CLASS_9999999_06C9999999_0611_SOC_FACILITY_TYPE");

            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }

        #endregion
    }
}
