/*
 * Exposes a settable BufferConfiguration for types whose buffering can be configured.
 */
namespace Xceed.Silverlight.Data
{
	public interface IBufferConfigurable
	{
		BufferConfiguration BufferConfiguration { get; set; }
	}
}
