/*
 * Lists every API that Web API's explorer has discovered, sorted by relative path, for the help
 * view.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Mvc;

namespace Brinotec.Host.Controllers
{
    public class HelpController : Controller
    {
        public ActionResult Index()
        {
            var list = GlobalConfiguration
                .Configuration.Services.GetApiExplorer()
                .ApiDescriptions.OrderBy( x => x.RelativePath ).ToList();
            return View( list );
        }
    }
}
