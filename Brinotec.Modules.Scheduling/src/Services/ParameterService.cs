/*
 * Returns a clinic's cached parameters at once and refreshes them from the server in the
 * background. The query carries the cached version, or the empty GUID string when nothing is
 * cached. Each non-null item returned is persisted under the same key and then handed to the
 * callback.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Scheduling.Models;
using Microsoft.AspNet.SignalR.Client;

namespace Brinotec.Modules.Scheduling.Services
{
    [Export(typeof(IParameterService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ParameterService : IParameterService, IPartImportsSatisfiedNotification
    {
        [Import]
        public IDataQueryService DataQueryService { get; set; }

        [Import]
        public CacheManager CacheManager { get; set; }

        public SchedulingResourceParameters GetParameters(string clinicId, Action<SchedulingResourceParameters> callback)
        {
            var key = "CP" + clinicId;
            // The key is "CP" followed by the clinic id; the same key is used for storing and
            // reading.
            var cache = CacheManager.PersistantCache.Get<SchedulingResourceParameters>(key);
            var version = cache != null ? cache.Version : Guid.Empty.ToString();

            var parameters = DataQueryService.GetDataItems<SchedulingResourceParameters>("ClinicParameters", new[] { "GetParameters", clinicId, version });
            parameters.Subscribe(
                x =>
                {
                    if (x != null)
                    {
                        CacheManager.PersistantCache.Add(key, x);
                        callback(x);
                    }
                });

            // Returns null on first use for a clinic. The fresh value may then arrive only through
            // the callback, after this method returns.
            return cache;
        }

        /// <summary>
        /// Required by IPartImportsSatisfiedNotification; it does nothing here.
        /// </summary>
        public void OnImportsSatisfied()
        {
            
        }
    }
}
