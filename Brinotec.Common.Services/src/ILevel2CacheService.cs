/*
 * Contract for clearing cached entity data; Level2CacheService supplies the implementation.
 */
namespace Brinotec.Common.Services
{
    public interface ILevel2CacheService
    {
        void ClearCache();
    }
}
