/*
 * Registers the exception-logging filter for every MVC action.
 */
using System.Web.Mvc;

namespace Brinotec.Host
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters( GlobalFilterCollection filters )
        {
            filters.Add( new LogErrorAttribute() );
        }
    }
}
