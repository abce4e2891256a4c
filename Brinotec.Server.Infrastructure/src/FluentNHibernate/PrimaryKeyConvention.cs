/*
 * Maps the identifier of every entity to the ROWID column, whatever its property is called.
 */
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class PrimaryKeyConvention : IIdConvention
    {
        public void Apply(IIdentityInstance instance)
        {
            instance.Column("ROWID");
        }
    }
}
