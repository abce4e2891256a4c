/*
 * Declares Configure, which receives an IContainer to register types into.
 */
namespace Brinotec.Infrastructure
{
    public interface IModuleConfiguration
    {
        void Configure(IContainer container);
    }
}
