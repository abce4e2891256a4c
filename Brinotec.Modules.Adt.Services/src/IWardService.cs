/*
 * Offers a single check of whether a ward name is already taken.
 */
namespace Brinotec.Modules.Adt.Services
{
    public interface IWardService
    {
        bool IsWardNameTaken(string name);
    }
}
