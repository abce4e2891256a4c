using System;
using System.Linq;
using Brinotec.Common.Models;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    public class ViewSsnRule : IActionRule
    {
        /// <summary>
        /// Gets or sets the application context service.
        /// </summary>
        /// <value>
        /// The application context service.
        /// </value>
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
        	get { return "ViewSsnAction"; }
        }

        /// <summary>
        /// Only the SsnViewer role decides; no registration role is needed and flags are ignored.
        /// </summary>
        public bool CanExecute(params object[] flags)
        {
            return AppContext.CurrentUser.Roles.Contains("SsnViewer");
        }
    }
}
