/*
 * Declares registering type TI, which must derive from or implement T.
 */
namespace Brinotec.Infrastructure
{
    public interface IContainer
    {
        void Register<T, TI>() where TI : T;
    }
}
