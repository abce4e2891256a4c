/*
 * Groups the imported in-memory cache and persistent cache into one shared part, so importers
 * receive both caches together.
 */
namespace Brinotec.Client.Infrastructure.Services
{
	using System.ComponentModel.Composition;

	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class CacheManager
	{
		[Import]
		public IMemoryCache MemoryCache { get; set; }

		[Import]
		public IPersistantCache PersistantCache { get; set; }
	}
}
