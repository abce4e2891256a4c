namespace Brinotec.Infrastructure.FluentNHibernate
{
    /// <summary>
    /// The NHibernate settings handed to a PersistenceConfiguration beside the database settings.
    /// </summary>
    public interface INhibernateConfiguration
    {
    }
}
