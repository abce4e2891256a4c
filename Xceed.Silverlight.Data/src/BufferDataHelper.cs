/*
 * Holds the group, sort and filter handlers and the primary keys given at construction, and packs
 * them into a new DataSourceContext on each GetContext call. Group-path and sort-position requests
 * are passed to the child helper by the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections;
using System.ComponentModel;

namespace Xceed.Silverlight.Data
{
	internal sealed class BufferDataHelper : ContextualGroupParentDataHelper, IContextHelper
	{
		internal BufferDataHelper( IContextualGroupDataHelper childDataHelper, GroupHandler groupHandler, SortingHandler sortHandler, FilteringHandler filterHandler, IEnumerable<SortDescription> primaryKeys )
			: base( childDataHelper )
		{
			//	1) Validate parameters.
			if( groupHandler == null )
				throw new ArgumentNullException( "groupHandler" );

			if( sortHandler == null )
				throw new ArgumentNullException( "sortHandler" );

			if( filterHandler == null )
				throw new ArgumentNullException( "filterHandler" );

			if( primaryKeys == null )
				throw new ArgumentNullException( "primaryKeys" );

			//	2) Store data.
			m_groupHandler = groupHandler;
			m_sortHandler = sortHandler;
			m_filterHandler = filterHandler;
			m_primaryKeys = primaryKeys;
		}

		/// <summary>
		/// Builds a new context from the same four stored references on every call, so each caller
		/// gets its own context object while all of them share the same handlers.
		/// </summary>
		public DataSourceContext GetContext()
		{
			return new DataSourceContext( m_groupHandler, m_sortHandler, m_filterHandler, m_primaryKeys );
		}

		readonly GroupHandler m_groupHandler;
		readonly SortingHandler m_sortHandler;
		readonly FilteringHandler m_filterHandler;
		readonly IEnumerable<SortDescription> m_primaryKeys;
	}
}
