/*
 * Loads aggregates by id in several ways, including without locking, and saves changes to an
 * AggregateRoot of any id type.
 */
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Infrastructure.Repository
{
    public interface IDomainRepository
    {
        T GetById<T, TId>(TId id);
        T GetById<T>(object id);
        T GetByIdWithoutLocking<T>(object id);
        T LoadById<T>(object id);
        void SaveChanges<TId>(AggregateRoot<TId> ar);
    }
}
