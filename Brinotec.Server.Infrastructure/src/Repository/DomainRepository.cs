using System;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using NHibernate;
using NHibernate.Exceptions;

namespace Brinotec.Infrastructure.Repository
{
    /// <summary>
    /// Loads and saves aggregate roots through the session of the request's unit of work. GetById
    /// locks the row for the rest of the transaction; GetByIdWithoutLocking reads it plainly.
    /// A database failure comes out as the inner exception of the exception thrown here, where
    /// the message handlers look for it (a RowLockingException when the row stayed locked).
    /// </summary>
    public class DomainRepository : IDomainRepository
    {
        private readonly IUnitOfWork unitOfWork;

        public DomainRepository(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public T GetById<T, TId>(TId id)
        {
            return Run(() => unitOfWork.Session.Get<T>(id, LockModeOf<T>()));
        }

        public T GetById<T>(object id)
        {
            return Run(() => unitOfWork.Session.Get<T>(id, LockModeOf<T>()));
        }

        public T GetByIdWithoutLocking<T>(object id)
        {
            return Run(() => unitOfWork.Session.Get<T>(id));
        }

        public T LoadById<T>(object id)
        {
            return Run(() => unitOfWork.Session.Load<T>(id));
        }

        /// <summary>
        /// The changes are written to the database here (in the unit of work's transaction), so the
        /// routines a handler calls next see them.
        /// </summary>
        public void SaveChanges<TId>(AggregateRoot<TId> ar)
        {
            Run(() => { unitOfWork.Session.SaveOrUpdate(ar); unitOfWork.Session.Flush(); return ar; });
        }

        /// <summary>
        /// Read-only classes (reference data) are never written, so they are read without a lock.
        /// </summary>
        private LockMode LockModeOf<T>()
        {
            var metadata = unitOfWork.Session.SessionFactory.GetClassMetadata(typeof(T));
            return metadata != null && metadata.IsMutable ? LockMode.Upgrade : LockMode.None;
        }

        private static T Run<T>(Func<T> work)
        {
            try
            {
                return work();
            }
            catch (ADOException exception)
            {
                throw new GenericADOException(exception.Message, exception);
            }
        }
    }
}
