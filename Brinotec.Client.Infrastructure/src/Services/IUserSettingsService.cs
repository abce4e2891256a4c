/*
 * Stores and reads per-user settings by key, for reference types only.
 */
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IUserSettingsService
    {
        void Add<T>(string key, T value) where T : class;
        T Get<T>(string key) where T : class;
    }
}
