/*
 * Specializes the group-caching enumerator base so that the data-source context it works against
 * comes from the injected context helper, which is asked again on every GetCurrentContext call
 * instead of caching a value.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal sealed class GroupCacheEnumerator : GroupCacheEnumeratorBase
	{
		private readonly IContextHelper m_contextHelper;

		internal GroupCacheEnumerator( IAsyncEnumerator<DataPath> childEnumerator, IContextualCompareHelper compareHelper,
			IContextualItemHelper itemHelper, IContextualGroupHelper groupHelper, IContextHelper contextHelper, int cacheSize )
			: base( childEnumerator, compareHelper, itemHelper, groupHelper, cacheSize )
		{
			if( contextHelper == null )
				throw new ArgumentNullException( "contextHelper" );

			m_contextHelper = contextHelper;
		}

		protected override DataSourceContext GetCurrentContext()
		{
			return m_contextHelper.GetContext();
		}
	}
}
