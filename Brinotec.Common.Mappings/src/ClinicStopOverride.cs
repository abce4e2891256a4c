/*
 * Sets the table name and the InactiveDate column for the automapped ClinicStop entity.
 * FluentNHibernate applies Override after its own conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class ClinicStopOverride : IAutoMappingOverride<ClinicStop>
    {
        #region IAutoMappingOverride<ClinicStop> Members

        public void Override(AutoMapping<ClinicStop> mapping)
        {
            // The table lies in the default schema, BMW.
            mapping.Table("CLINIC_STOP");

            // Needed because the automapper would otherwise look for a column named InactiveDate.
            mapping.Map(x => x.InactiveDate).Column("INACTIVE_DATE");
        }

        #endregion
    }
}
