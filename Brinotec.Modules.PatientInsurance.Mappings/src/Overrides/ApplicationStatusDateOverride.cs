/*
 * Sets the table for ApplicationStatusDate and makes its Status reference load as null, rather
 * than fail, when the stored key has no matching row.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
	public class ApplicationStatusDateOverride : IAutoMappingOverride<ApplicationStatusDate>
	{
		public void Override(AutoMapping<ApplicationStatusDate> mapping)
		{
			mapping.Table("STATUS_DATE_9000045_1101C9000045_110101");
			mapping.References(x => x.Status).NotFound.Ignore();
		}
	}
}
