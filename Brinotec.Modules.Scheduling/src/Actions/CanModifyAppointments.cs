/*
 * Permits appointment changes for supervisors unconditionally, and for others only when the first
 * flag is a SchedulingResourceAccess with CanModifyAppointments set. Missing flags throw
 * ArgumentException.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Actions
{
	public class CanModifyAppointments : IActionRule
	{
		[Import]
		public ApplicationContext AppContext { get; set; }

		public string ActionName
		{
			get
			{
				return "CanModifyAppointments";
			}
		}

		public bool CanExecute(params object[] flags)
		{
			if (flags == null || flags.Length == 0) throw new ArgumentException();

			// A wrong-typed flag becomes null here, which denies anyone who is not a supervisor.
			var access = flags[0] as SchedulingResourceAccess;

			if (AppContext.CurrentUser.Roles.Contains("SchedulingSupervisor")) return true;

			return access != null && access.CanModifyAppointments;
		}
	}
}
