/*
 * Reads the release notes embedded in loaded resource assemblies and passes them to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Xml.Serialization;
using Brinotec.Host.Models;

namespace Brinotec.Host.Controllers
{
    public class ReleaseNotesController : Controller
    {
        public ActionResult Index()
        {
            var resourceAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.FullName.Contains(".Resources"));
            var serializer = new XmlSerializer(typeof(ReleaseNotes));
            var releaseNotesList = new List<ReleaseNotes>();

            foreach (var assembly in resourceAssemblies)
            {
                var resources = assembly.GetManifestResourceNames();
                // Only the first manifest resource of each assembly is read, and it must have a
                // ReleaseNotes root; assemblies without resources are skipped.
                if (resources.Count() != 0)
                {
                    var stream = assembly.GetManifestResourceStream(resources[0]);
                    if (stream != null)
                    {
                        // Malformed or mismatched XML makes Deserialize throw, which ends the
                        // whole action.
                        var notes = serializer.Deserialize(stream) as ReleaseNotes;
                        releaseNotesList.Add(notes);
                    }
                }
            }
            return View(releaseNotesList);
        }
    }
}
