/*
 * Exposes an optional starting item count; null means none is given.
 */
namespace Xceed.Silverlight.Data
{
	internal interface ICountRestrictedProvider
	{
		long? InitialItemCount { get; }
	}
}
