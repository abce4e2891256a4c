/*
 * Decides whether a named action may run by handing the caller's flags to the matching imported
 * rule; an action without a rule is refused.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Security.Services
{
    [Export(typeof(IActionCatalogService))]
    public class ActionCatalogService : IActionCatalogService
    {
        #region MEF Import

        [ImportMany(AllowRecomposition = true)]
        public List<IActionRule> Rules { get; set; }

        #endregion

        #region Public Methods

        public bool CanExecute(string actionName, params object[] flags)
        {
            // If several rules share a name, only the first one in Rules is consulted.
            var rule = Rules.FirstOrDefault(r => r.ActionName == actionName);
            if (rule == null) return false;
            return rule.CanExecute(flags);
        }

        #endregion
    }
}
