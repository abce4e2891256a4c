/*
 * Declares three parameterless hooks, OnSaveOrUpdate, OnPostUpdate and OnLoad, that return
 * nothing.
 */
namespace Brinotec.Infrastructure
{
    public interface ILifecycle
    {
        void OnSaveOrUpdate();
        void OnPostUpdate();
        void OnLoad();
    }
}
