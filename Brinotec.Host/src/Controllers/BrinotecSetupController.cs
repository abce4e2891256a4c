/*
 * Runs the setup checks found in bin assemblies and renders their combined results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Host.Controllers
{
    public class BrinotecSetupController : Controller
    {
        /// <summary>
        /// Creates every class implementing IBrinotecSetupChecks in the matching bin assemblies and
        /// gathers their results.
        /// </summary>
        public ActionResult Index()
        {
            var resultSet = new List<BrinotecSetupCheckResult>();

            // Scans only assemblies whose full name contains ".Resources" or
            // "Server.Infrastructure"; a class qualifies by implementing an interface named
            // IBrinotecSetupChecks, matched by name alone.
            foreach ( var check in AssemblyLocator.GetBinFolderAssemblies().Where(x => x.FullName.Contains(".Resources") || x.FullName.Contains("Server.Infrastructure")).SelectMany(x => x.GetTypes().Where(y => y.IsClass && y.GetInterface("IBrinotecSetupChecks") != null)))
            {
                // Activator needs a public parameterless constructor; results are appended in scan
                // order.
                var instance = Activator.CreateInstance(check) as IBrinotecSetupChecks;
                resultSet.AddRange(instance.Verify());
            }

            return View(resultSet);
        }
    }
}
