/*
 * Builds a map from type name to documentation text for concrete message types, for the message
 * help view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure;

namespace Brinotec.Host.Controllers
{
    public class MessageHelpController : Controller
    {
        public ActionResult MessageHelp()
        {
            var dict = new Dictionary<string, string>();
            Type type = typeof ( IMessage );

            // Parallells Assembly Locator, but need to be able to easily separate web stuff from other stuff (infrastructure)
            var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.Contains(".Shared"))
                               .SelectMany(s => s.GetTypes())
                               .Where( p => p != null && type.IsAssignableFrom( p ) && !p.IsInterface );

            // Only types from already loaded assemblies whose name contains ".Shared" are seen,
            // and IMessage classes without MessageDocAttribute are left out.
            foreach ( var candidate in all.ToList() )
            {
                var doc = candidate.GetCustomAttributes( typeof ( MessageDocAttribute ), false ).FirstOrDefault();
                if ( doc != null )
                {
                    // Keyed by short type name, so two documented types with the same name in
                    // different namespaces make Add throw.
                    dict.Add(candidate.Name, ((MessageDocAttribute) doc).Documentation);
                }
            }

            return View( dict);
        }
    }
}
