/*
 * Grants the CanViewPatientRecordFlag action only to users whose roles include FlagAccess,
 * ignoring any flags passed in; the MEF-imported AppContext must be composed first.
 */
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.PatientProfile.ViewModels;
using System.ComponentModel.Composition;
using System.Linq;

namespace Brinotec.Modules.PatientProfile.Actions
{
    public class CanViewPatientRecordFlag : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanViewPatientRecordFlag"; }
        }

        public bool CanExecute(params object[] flags)
        {
            return AppContext.CurrentUser.Roles.Contains("FlagAccess");
        }
    }
}
