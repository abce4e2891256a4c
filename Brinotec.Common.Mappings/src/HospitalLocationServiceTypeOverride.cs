/*
 * Maps HospitalLocationServiceType onto a code/meaning table, where CODE serves as both the
 * identifier and the Code property.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class HospitalLocationServiceTypeOverride : IAutoMappingOverride<HospitalLocationServiceType>
    {
        public void Override(AutoMapping<HospitalLocationServiceType> mapping)
        {
            mapping.Table("HOSPITAL_LOCATION_SOC_SERVICE");

            mapping.Id(x => x.Id).Column("CODE");
            // CODE is already the identifier. Mapping it again needs insert and update turned off,
            // or NHibernate would list the column twice in its SQL.
            mapping.Map(x => x.Code).Column("CODE").Not.Insert().Not.Update();
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
