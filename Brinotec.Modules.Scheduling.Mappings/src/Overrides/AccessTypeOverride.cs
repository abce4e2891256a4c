/*
 * Maps the AccessType entity onto the BSDX_ACCESS_TYPE table. FluentNHibernate's automapper
 * applies this override over its conventions, renaming the name and red/green/blue columns and
 * passing the two flag properties through ZeroOneType.
 */
#region

using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Models;

#endregion

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class AccessTypeOverride :
        IAutoMappingOverride<AccessType>
    {

        public void Override(AutoMapping<AccessType> mapping)
        {
            mapping.Map(x => x.Name).Column("ACCESS_TYPE_NAME");
            mapping.Map(x => x.Inactive).CustomType<ZeroOneType>();
            mapping.Map(x => x.R).Column("RED");
            mapping.Map(x => x.G).Column("GREEN");
            mapping.Map(x => x.B).Column("BLUE");
            mapping.Map(x => x.PreventAccess).CustomType<ZeroOneType>();

            mapping.Table("BSDX_ACCESS_TYPE");
        }
    }
}
