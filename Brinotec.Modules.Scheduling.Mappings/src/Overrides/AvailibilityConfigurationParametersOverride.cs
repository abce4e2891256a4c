/*
 * Maps AvailibilityConfigurationParameters onto BSDX_RESOURCE. AccessBlocks is left unpersisted,
 * the clinic display hour is computed from the linked hospital location, and resource users load
 * lazily as a child collection.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class AvailibilityConfigurationParametersOverride :
        IAutoMappingOverride<AvailibilityConfigurationParameters>
    {

        #region IAutoMappingOverride<AvailibilityConfigurationParameters> Members

        public void Override(AutoMapping<AvailibilityConfigurationParameters> mapping)
        {
            mapping.IgnoreProperty(x => x.AccessBlocks);

            // The formula is a read-only correlated subquery: HOSPITAL_LOCATION is this row's own
            // column, matched to the location's IEN, and NHibernate never writes a formula
            // property back.
            mapping.Map(x => x.HourClinicDisplayBegins).Formula(
                @"(select loc.HOUR_CLINIC_DISPLAY_BEGINS from BMW.HOSPITAL_LOCATION as loc where loc.IEN = HOSPITAL_LOCATION)");

            // Child rows match this resource through RESOURCENAME, and NHibernate fills the
            // camel-case backing field rather than the property.
            mapping.HasMany(x => x.ResourceUsers).KeyColumn("RESOURCENAME").Access.CamelCaseField().LazyLoad();
            mapping.Table("BSDX_RESOURCE");
        }

        #endregion
    }
}
