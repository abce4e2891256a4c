/*
 * Maps OutOfServiceDate records from OUTOFSERVICE_DATE_405_4C405_42, keyed by ROWID. Both date
 * columns are read and written through CacheDateType, and Reason is loaded as a reference to
 * another mapped entity.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class OutOfServiceDateOverride : IAutoMappingOverride<OutOfServiceDate>
    {
        public void Override(AutoMapping<OutOfServiceDate> mapping)
        {
            mapping.Table("OUTOFSERVICE_DATE_405_4C405_42");
            mapping.Id(x => x.ID).Column("ROWID");

            mapping.Map(x => x.DateOutOfService).Column("OUTOFSERVICE_DATE").CustomType(typeof(CacheDateType));
            // NotFound.Ignore makes Reason null when REASON holds a value with no matching row, so
            // NHibernate does not raise an error on load.
            mapping.References(x => x.Reason).Column("REASON").NotFound.Ignore();
            mapping.Map(x => x.Comment).Column("COMMENT");
            mapping.Map(x => x.ReturnToServiceDate).Column("RETURN_TO_SERVICE_DATE").CustomType(typeof(CacheDateType));
        }
    }
}
