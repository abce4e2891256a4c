/*
 * Context-taking form of IEditHelper that invalidates an item of the generic element type.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IContextualEditHelper<TElement>
	{
		void Invalidate( DataSourceContext context, TElement item );
	}
}
