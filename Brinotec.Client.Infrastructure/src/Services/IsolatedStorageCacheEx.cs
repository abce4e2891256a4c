using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using Ionic.Zip;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;

namespace Brinotec.Client.Infrastructure.Services
{
    /// <summary>
    /// Implements a custom caching system for IsolatedStorage for retaining objects 
    /// in between application sessions
    /// </summary>
    /// <para>
    /// Cache is stored as a zip-compressed Dictionary of type 
    /// <![CDATA[<string,string>]]> storing objects in their JSON representation.
    /// </para>
    [Export(typeof(IPersistantCache))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class IsolatedStorageCacheEx : IPersistantCache
    {
        /// <summary>
        /// Gets or sets the application context.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public ApplicationContext AppContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the IsolatedStorageCacheEx class.
        /// </summary>
        public IsolatedStorageCacheEx()
        {
            // The constructor order matters: the logger and serializer must exist before Load,
            // which uses both, and a Load failure rethrows so the part fails to compose.
            this.logger = LogManager.GetCurrentClassLogger();

            this.serializer = new JsonSerializer()
            {
                TypeNameHandling = TypeNameHandling.All
            };

            // Load always leaves cache non-null on success, so the other members need no null
            // check.
            this.Load();

            this.cLazies = new Dictionary<string, object>();
        }

        /// <summary>
        /// A dictionary that holds all of the String-based values stored in this cache.
        /// </summary>
        Dictionary<string, string> cache;

        /// <summary>
        /// A dictionary that holds lazily materialized object values
        /// </summary>
        readonly Dictionary<string, object> cLazies;

        /// <summary>
        /// The JSON serializer used to read the stored cache
        /// </summary>
        readonly JsonSerializer serializer;

        /// <summary>
        /// An instance of a logger component
        /// </summary>
        readonly Logger logger;

        /// <summary>
        /// Adds an object to the cache.
        /// </summary>
        /// <param name="key">the unique string cache key</param>
        /// <param name="value">the object to be cached</param>
        public void Add(string key, object value)
        {
            // Add replaces rather than duplicates, since Dictionary.Add would throw on an existing
            // key; the materialized copy is dropped so the next Get deserializes the new value.
            if (Contains(key))
            {
                this.cache.Remove(key);
            }

            if (this.cLazies.ContainsKey(key))
            {
                this.cLazies.Remove(key);
            }

            // Values are written without type names, while the serializer field reads with
            // TypeNameHandling.All; that setting applies to reading the outer dictionary.
            string serialized = JsonConvert.SerializeObject(value);

            this.cache.Add(key, serialized);

            // Every Add rewrites the whole zip file, so cost grows with total cache size, not with
            // the size of the value.
            this.Save();
        }

        /// <summary>
        /// Returns true if the cache contains an object with the specified key.
        /// </summary>
        /// <param name="key">The unique string cache key</param>
        /// <returns>Returns true if the cache contains an object with the specified key.</returns>
        public bool Contains(string key)
        {
            return this.cache.ContainsKey(key);
        }

        /// <summary>
        /// Gets an object of the specified type T from the underlying cache.
        /// </summary>
        /// <typeparam name="T">A reference type</typeparam>
        /// <param name="key">The unique string cache key</param>
        /// <returns>Returns an object from the underlying cache, or null if the 
        /// object is not in the cache.</returns>
        public T Get<T>(string key) where T : class
        {
            // A materialized object is returned as the same instance on every call; changes made
            // to it by callers are not written back unless Add is called again.
            if (this.cLazies.ContainsKey(key))
            {
                // If the stored object is not a T, "as" yields null even though the key exists.
                return this.cLazies[key] as T;
            }

            if (this.cache.ContainsKey(key))
            {
                T result = default(T);

                // A failed deserialization is swallowed and leaves result null.
                try
                {
                    result = JsonConvert.DeserializeObject<T>(this.cache[key], new JsonSerializerSettings
                    {
                        ObjectCreationHandling = ObjectCreationHandling.Replace,
                        PreserveReferencesHandling = PreserveReferencesHandling.Objects
                    });
                }
                catch  
                {}

                // The null from a failed read is stored too, so later Get calls for this key
                // return null without retrying until Add or Remove clears it.
                this.cLazies.Add(key, result);

                return result;
            }

            return null;
        }

        /// <summary>
        /// Removes an object from the underlying cache.
        /// </summary>
        /// <param name="key">The string key associated with the cached object to be removed.</param>
        public void Remove(string key)
        {
            // Remove on a missing key is a no-op for both dictionaries but still triggers a Save.
            this.cache.Remove(key);
            this.cLazies.Remove(key);

            this.Save();
        }

        /// <summary>
        /// Saves the contents of the cache to IsolatedStorage.
        /// </summary>
        void Save()
        {
            try
            {
                using (IsolatedStorageFile userStorage = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    // FileMode.Create truncates the existing zip, so a failure partway through can
                    // lose the previous cache; the error is logged and rethrown to the caller.
                    using (IsolatedStorageFileStream fileStream = userStorage.OpenFile(GetZipName(), FileMode.Create, FileAccess.Write))
                    {
                        using (ZipFile file = new ZipFile(Encoding.UTF8))
                        {
                            string serialized = JsonConvert.SerializeObject(this.cache);

                            file.AddEntry(GetFileName(), serialized);

                            file.Save(fileStream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Error(ex);

                throw;
            }
        }

        /// <summary>
        /// Loads and materializes the contents of the cache from IsolatedStorage
        /// </summary>
        void Load()
        {
            try
            {
                using (IsolatedStorageFile userStorage = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    // Remove Legacy Picture Cache To Save Space
                    if (userStorage.FileExists(GetFileName()))
                    {
                        userStorage.DeleteFile(GetFileName());
                    }

                    if (userStorage.FileExists(GetZipName()))
                    {
                        // Opened read-only; OpenOrCreate cannot create a file here because
                        // FileExists was just checked.
                        try
                        {
                        using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(GetZipName(), FileMode.OpenOrCreate, FileAccess.Read, userStorage))
                        {
                            using (ZipFile file = ZipFile.Read(fileStream, new ReadOptions { Encoding = Encoding.UTF8 }))
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    using (StreamReader reader = new StreamReader(stream))
                                    {
                                        using (JsonTextReader jsonReader = new JsonTextReader(reader))
                                        {
                                            // A corrupt or missing entry is logged and tolerated,
                                            // so the cache starts empty rather than failing
                                            // startup.
                                            try
                                            {
                                                file[GetFileName()].Extract(stream);

                                                // Extract leaves the stream positioned at its end,
                                                // so it must be rewound before the reader sees any
                                                // data.
                                                stream.Seek(0, SeekOrigin.Begin);

                                                this.cache = this.serializer.Deserialize<Dictionary<string, string>>(jsonReader);                                                
                                            }
                                            catch (Exception ex)
                                            {
                                                this.logger.Log(LogLevel.Fatal, ex);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(LogLevel.Fatal, ex);
                        }
                    }

                    // Covers a missing zip, a failed read and a file containing JSON null.
                    if (this.cache == null)
                    {
                        this.cache = new Dictionary<string, string>();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only storage-level failures reach here, such as being unable to open the user
                // store.
                this.logger.Log(LogLevel.Fatal, ex);

                // Rethrow for Initialization Error
                throw;
            }
        }

        /// <summary>
        /// Gets the file name for the serialized cache. Used to retrieve the cache data.
        /// </summary>
        /// <returns>File name, <c>cache.json</c>.</returns>
        private static string GetFileName()
        {
            return "cache.json";
        }

        /// <summary>
        /// Gets the zip name for the compressed file for the cache data.
        /// </summary>
        /// <returns>file name, <c>cache.zip</c>.</returns>
        private static string GetZipName()
        {
            return "cache.zip";
        }
    }
}
