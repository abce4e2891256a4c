/*
 * Answers true to any GET, so clients can check that the service responds.
 */
using System.Web.Http;
namespace Brinotec.Common.Resources
{
    public class KeepAliveController : ApiController
    {

        public bool Get()
        {
            return true;
        }

    }
}
