/*
 * Allows the scheduling configuration action only for users in the SchedulingSupervisor role and
 * ignores any flags. The class is exported through MEF so it can be imported elsewhere, and it
 * receives its context by property import.
 */
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.Scheduling.Actions
{
	[Export]
	public class CanConfigureSchedulingRule : IActionRule
	{
		[Import]
		public ApplicationContext AppContext { get; set; }

		[Import]
		public CanViewSchedulingRule CanViewSchedulingRule { get; set; }
			
		public string ActionName
		{
			get
			{
				return "CanConfigureSchedulingAction";
			}
		}

		public bool CanExecute(params object[] flags)
		{
			return AppContext.CurrentUser.Roles.Contains("SchedulingSupervisor");
		}
	}
}
