/*
 * Byte-backed enum with two values, BeforeFirst and AfterLast.
 */
namespace Xceed.Silverlight.Data
{
	internal enum ReferencePoint: byte
	{
		BeforeFirst,
		AfterLast
	}
}
