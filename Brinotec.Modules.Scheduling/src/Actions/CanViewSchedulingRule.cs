/*
 * Lets a user view scheduling when they hold either the SchedulingClerk or the
 * SchedulingSupervisor role. Flags are ignored, and the rule is exported so other rules can import
 * it.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.Scheduling.Actions
{
	[Export]
	public class CanViewSchedulingRule : IActionRule
	{
		[Import]
		public ApplicationContext AppContext { get; set; }

		public string ActionName
		{
			get
			{
				return "CanViewSchedulingAction";
			}
		}

		public bool CanExecute(params object[] flags)
		{
			var user = AppContext.CurrentUser;

			return user.Roles.Contains("SchedulingClerk") || user.Roles.Contains("SchedulingSupervisor");
		}
	}
}
