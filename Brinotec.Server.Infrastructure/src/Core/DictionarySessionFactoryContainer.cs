/*
 * Keeps one NHibernate session factory per server name. Each is built on first request with the
 * ISessionFactoryBuilder taken from the kernel, and the cached one is handed back afterwards.
 * Factories are never removed, so the dictionary grows with the number of distinct servers seen.
 */
using System.Collections.Generic;
using FluentNHibernate.Cfg;
using NHibernate;
using Ninject;
using Ninject.Planning.Bindings.Resolvers;

namespace Brinotec.Infrastructure.Core
{
    public class DictionarySessionFactoryContainer : ISessionFactoryContainer
    {
        public DictionarySessionFactoryContainer(IKernel container)
        {
            this.Container = container;
            this.SessionFactories = new Dictionary<string, ISessionFactory>();
        }

        private IKernel Container
        {
            get; set;
        }

        private Dictionary<string, ISessionFactory> SessionFactories
        {
            get;
            set;
        } 

        public ISessionFactory GetSessionFactory(SessionFactoryContext context)
        {
            // Without a server there is nothing to connect to, so callers get null rather than a
            // factory.
            if (context.Server == null)
            {
                return null;
            }

            // one request at a time: the first requests after a start arrive together, and each server gets one factory
            lock (this.SessionFactories)
            {
                // return one specificed by server
                if (this.SessionFactories.ContainsKey(context.Server))
                {
                    return this.SessionFactories[context.Server];
                }

                // create a session factory for this server
                // add it to dictionary
                var sessionFactory = this.Container.Get<FluentNHibernate.ISessionFactoryBuilder>().GetSesionFactory(context.Server);
                // Storing inside the lock means a second caller for the same server waits, then
                // finds this entry instead of building another factory.
                this.SessionFactories[context.Server] = sessionFactory;
            
                return sessionFactory;
            }
        }
    }
}
