/*
 * Points automapping of AdditionalDaysAuthorized at its fixed table name, leaving every other
 * mapping setting to the conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
	public class AdditionalDaysAuthorizedOverride : IAutoMappingOverride<AdditionalDaysAuthorized>
	{
		public void Override(AutoMapping<AdditionalDaysAuthorized> mapping)
		{
			mapping.Table("ADDITIONAL_DAYS_AUTHORIZED_9000046_11C9000046_1201");
		}
	}
}
