/*
 * Grants the CanAddClinic action only when the current user holds the SchedulingSupervisor role,
 * ignoring flags; AppContext must be injected before CanExecute runs.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.Scheduling.Actions
{
	public class CanAddClinicRule : IActionRule
	{
		[Import]
		public ApplicationContext AppContext { get; set; }

		public string ActionName
		{
			get
			{
				return "CanAddClinic";
			}
		}

		public bool CanExecute(params object[] flags)
		{
			return AppContext.CurrentUser.Roles.Contains("SchedulingSupervisor");
		}
	}
}
