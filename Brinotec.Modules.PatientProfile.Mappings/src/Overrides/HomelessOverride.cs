/*
 * Places Homeless records in their own table and makes both lookup references tolerant of missing
 * targets.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class HomelessOverride : IAutoMappingOverride<Homeless>
    {
        public void Override(AutoMapping<Homeless> mapping)
        {
            mapping.Table("HOMELESS_STATUS_QUESTION_DATE_9000001C9000001_85");
            // Because of NotFound.Ignore, a status or type key that matches no lookup row yields
            // null on load instead of an exception.
            mapping.References(x => x.HomelessStatus)
                .NotFound.Ignore();

            mapping.References(x => x.HomelessType)
                .NotFound.Ignore();
        }
    }
}
