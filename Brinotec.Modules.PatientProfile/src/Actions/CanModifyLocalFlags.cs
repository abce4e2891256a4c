/*
 * Grants the CanModifyLocalFlags action only when the current user's roles include FlagManager;
 * AppContext comes from a MEF import and must be composed before CanExecute is called.
 */
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.PatientProfile.ViewModels;
using System.ComponentModel.Composition;
using System.Linq;



namespace Brinotec.Modules.PatientProfile.Actions
{
    public class CanModifyLocalFlags : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanModifyLocalFlags"; }
        }

        /// <summary>
        /// The flags arguments are never read; only the current user's roles decide the result.
        /// </summary>
        public bool CanExecute(params object[] flags)
        {
            return AppContext.CurrentUser.Roles.Contains("FlagManager");
        }
    }
}
