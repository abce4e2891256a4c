using System.Windows;

namespace Brinotec.Client.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Shared so all importers read and write one in-memory dictionary that mirrors the stored
    /// copy.
    /// </summary>
    [Export(typeof(IUserSettingsService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UserSettingsService : IUserSettingsService
    {
        private IPersistantCache persitantCache;
        private Dictionary<string, object> userSettings;

        [ImportingConstructor]
        public UserSettingsService([Import] IPersistantCache cache)
        {
            PersistantCache = cache;
           
            // Settings load in the constructor, so the cache must be usable when this part is
            // composed.
            Initialize();
        }

        public IPersistantCache PersistantCache
        {
            set
            {
                persitantCache = value;
            }
        }      
      
        /// <summary>
        /// Saves the in memory user settings to isolated storage.
        /// </summary>
        public void SaveUserSettings()
        {
            SaveSettings();
        }

        /// <summary>
        /// Adds a Key with Value to the user settings collection List.
        /// </summary>
        /// <typeparam name="T">Type of value to be stored</typeparam>
        /// <param name="key">Key to store in settings list</param>
        /// <param name="value">Value to store in the settings list</param>
        public void Add<T>(string key, T value) where T : class
        {
            // A change is written to storage immediately; an equal value causes no write.
            if (userSettings.ContainsKey(key))
            {
                // Equals is called on the stored value, so a null stored earlier throws here when
                // the same key is set again.
                if (!userSettings[key].Equals(value))
                {
                    // Update settings and save.
                    userSettings.Remove(key);
                    userSettings.Add(key, value);
                    SaveSettings();
                }
            }
            else
            {
                userSettings.Add(key, value);
                SaveSettings();
            }
        }

        /// <summary>
        /// Gets a settings value for the specified key.
        /// </summary>
        /// <typeparam name="T">Type of value expected</typeparam>
        /// <param name="key">Key to retrieve</param>
        /// <returns>The value for the provided key</returns>
        public T Get<T>(string key) where T : class
        {
            if (userSettings.ContainsKey(key))
            {
                // A stored value of another type yields null rather than an exception.
                return userSettings[key] as T;
            }

            return default(T);
        }

        /// <summary>
        /// Loads user settings into memory from isolated storage.
        /// </summary>
        private void Initialize()
        {
            // Get the settings in storage.
            userSettings = persitantCache.Get<Dictionary<string, object>>("UserSettings");

            // Nothing stored yet: start empty and write it at once so later reads find the key.
            if (userSettings == null)
            {
                // Nope the settings does not exist. Create a new instance.
                userSettings = new Dictionary<string, object>();

                // Save the new instance to disk.
                SaveSettings();
            }
        }

        /// <summary>
        /// Persists the current user settings to isolated storage
        /// </summary>
        private void SaveSettings()
        {
            // The whole dictionary is stored under one key on every change.
            persitantCache.Add("UserSettings", userSettings);
           
        }

        /// <summary>
        /// Stores Storage Keys used for User Settings
        /// </summary>
        private class StorageKeys
        {
            public const string ThemeName = "UserSettingsThemeName";
        }
    }
}
