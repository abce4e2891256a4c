using Brinotec.Infrastructure.Core;
using NHibernate;
using Ninject;
using Ninject.Activation;

namespace Brinotec.Infrastructure.Ninject
{
    /// <summary>
    /// Hands out the session factory of the request's server; there is none before a server is
    /// known.
    /// </summary>
    public class SessionFactoryProvider : Provider<ISessionFactory>
    {
        protected override ISessionFactory CreateInstance(IContext context)
        {
            var requestContext = context.Kernel.Get<RequestContext>();
            return context.Kernel.Get<ISessionFactoryContainer>()
                .GetSessionFactory(new SessionFactoryContext { Server = requestContext.Server });
        }
    }
}
