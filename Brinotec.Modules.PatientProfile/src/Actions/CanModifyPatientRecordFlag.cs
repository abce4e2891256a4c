/*
 * Grants the CanModifyPatientRecordFlag action only when the current user holds the FlagAssignemnt
 * role; AppContext is imported through MEF and must be composed before CanExecute runs.
 */
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.PatientProfile.ViewModels;
using System.ComponentModel.Composition;
using System.Linq;

namespace Brinotec.Modules.PatientProfile.Actions
{
    public class CanModifyPatientRecordFlag : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanModifyPatientRecordFlag"; }
        }

        public bool CanExecute(params object[] flags)
        {
            return AppContext.CurrentUser.Roles.Contains("FlagAssignemnt");
        }
    }
}
