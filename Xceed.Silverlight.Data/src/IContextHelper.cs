/*
 * Exposes one method that supplies a DataSourceContext to callers that need one.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IContextHelper
	{
		DataSourceContext GetContext();
	}
}
