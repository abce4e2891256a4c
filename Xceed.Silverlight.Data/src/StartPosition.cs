/*
 * Byte-backed enum; After is declared first, so it is the default zero value.
 */
namespace Xceed.Silverlight.Data
{
	internal enum StartPosition : byte
	{
		After,
		Before
	}
}
