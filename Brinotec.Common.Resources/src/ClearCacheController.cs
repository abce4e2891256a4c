/*
 * Exposes a POST action that clears the server-side level-2 cache by calling the injected cache
 * service. The controller keeps no cache state of its own.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Common.Resources
{
    public class ClearCacheController : ApiController
    {
    	private readonly IQueryRepository repository;
        private readonly ILevel2Cache level2Cache;
        private readonly Brinotec.Infrastructure.Core.IUnitOfWork unitOfWork;
    	private readonly Services.ILevel2CacheService level2CacheService;
    	/// <summary>
    	/// All four dependencies come from the caller, normally the Web API dependency resolver.
    	/// </summary>
    	public ClearCacheController(IQueryRepository repository, ILevel2Cache level2Cache, Brinotec.Infrastructure.Core.IUnitOfWork unitOfWork, Services.ILevel2CacheService level2CacheService)
    	{
    		this.repository = repository;
    		this.level2Cache = level2Cache;
            this.unitOfWork = unitOfWork;
            this.level2CacheService = level2CacheService;
    	}
    
        [ApiDoc("Clear Server Cahce")]
        public void Post([FromBody]string id)
        {
            // All clearing happens inside the level-2 cache service.
            level2CacheService.ClearCache();
        }

    }
}
