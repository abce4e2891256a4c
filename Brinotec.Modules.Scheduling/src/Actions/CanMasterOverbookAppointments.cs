/*
 * Supervisors may always master-overbook. Anyone else needs a SchedulingResourceAccess as the
 * first flag with MasterOverbook true. A null or empty flag array throws ArgumentException before
 * the role is checked.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Actions
{
	public class CanMasterOverbookAppointments : IActionRule
	{
		[Import]
		public ApplicationContext AppContext { get; set; }

		public string ActionName
		{
			get
			{
				return "CanMasterOverbookAppointments";
			}
		}

		public bool CanExecute(params object[] flags)
		{
			if (flags == null || flags.Length == 0) throw new ArgumentException();

			// A non-access first flag yields null and a false result for non-supervisors.
			var access = flags[0] as SchedulingResourceAccess;

			if (AppContext.CurrentUser.Roles.Contains("SchedulingSupervisor")) return true;

			return access != null && access.MasterOverbook;
		}
	}
}
