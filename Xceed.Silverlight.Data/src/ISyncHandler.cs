/*
 * Synchronous source handler that exposes its item count as an int.
 */
namespace Xceed.Silverlight.Data
{
	internal interface ISyncHandler : ISourceHandler
	{
		int ItemCount
		{
			get;
		}
	}
}
