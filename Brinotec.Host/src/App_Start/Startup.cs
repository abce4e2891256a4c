/*
 * OWIN calls Configuration at startup, which maps SignalR's endpoints into the pipeline.
 */
using Owin;
using Brinotec.Infrastructure;
using Brinotec.Common.Messages;
using Brinotec.Common;

namespace Brinotec.Host.App_Start
{
    public class Startup
    {
        public void Configuration( IAppBuilder app )
        {
            app.MapSignalR();
        }
    }
}
