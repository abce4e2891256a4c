/*
 * Exposes Invalidate for one data path; IContextualEditHelper is the context-taking form.
 */
namespace Xceed.Silverlight.Data
{
	internal interface IEditHelper
	{
		void Invalidate( DataPath item );
	}
}
