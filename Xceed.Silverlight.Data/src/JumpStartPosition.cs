/*
 * Public byte-backed enum with two values, Before and After.
 */
namespace Xceed.Silverlight.Data
{
	public enum JumpStartPosition : byte
	{
		Before,
		After
	}
}
