/*
 * An abstract provider that identifies items by a synthetic index key instead of their own
 * members. Initialize creates an IndexHelper. Each Core query goes to that helper, and the helper
 * calls back into the internal abstract Indexed methods through the nested class. Data results are
 * rewrapped: each IndexDataObject becomes an IndexDataItem that pairs a RawDataItem with an
 * IndexKey built from the result's context and index. Counting, skipping, sorting and jumping to
 * items are supported, and filtering is not. Jumping depends on CanFind. Initialize must run
 * before any query, because the helper field stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SysType = System.Type;
using SysIAsyncResult = System.IAsyncResult;
using SysAsyncCallback = System.AsyncCallback;
using LinqEnumerable = System.Linq.Enumerable;
using SysComponentModelListSortDirection = System.ComponentModel.ListSortDirection;
using SysComponentModelSortDescription = System.ComponentModel.SortDescription;
using SysStringComparer = System.StringComparer;

namespace Xceed.Silverlight.Data
{
	public abstract class IndexDataSourceProvider : DataSourceProvider
	{
		public sealed override bool CanCount
		{
			get
			{
				return true;
			}
		}

		public override bool CanGroupCount
		{
			get
			{
				return false;
			}
		}

		public sealed override bool CanSkip
		{
			get
			{
				return true;
			}
		}

		public sealed override bool CanFilter
		{
			get
			{
				return false;
			}
		}

		public sealed override bool CanJumpToItem
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Jumping by sort values is available only when the subclass enables find queries.
		/// </summary>
		public sealed override bool CanJump
		{
			get
			{
				return this.CanFind;
			}
		}

		public override bool CanFilterGroup
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Defaults to false. A subclass that returns true also enables CanJump, and it becomes
		/// allowed to report CanGroupCount as true; Initialize rejects group counting without find.
		/// </summary>
		public virtual bool CanFind
		{
			get
			{
				return false;
			}
		}

		internal sealed override bool CanSort
		{
			get
			{
				return true;
			}
		}

		internal sealed override bool CanFilterPredicate
		{
			get
			{
				return false;
			}
		}

		internal sealed override bool CanJumpToDeletedItem
		{
			get
			{
				return true;
			}
		}

		internal sealed override bool IsPrimaryKeyVolatile
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// These Indexed methods are called only by IndexHelper, not directly by the Core overrides
		/// below.
		/// </summary>
		internal abstract SysIAsyncResult BeginExecuteCountQueryIndexed( CountQueryParameters queryParameters, SysAsyncCallback callback, object state );

		internal abstract CountQueryResult EndExecuteCountQueryIndexed( SysIAsyncResult asyncResult );

		internal abstract SysIAsyncResult BeginExecuteDataQueryIndexed( DataQueryParameters queryParameters, SysAsyncCallback callback, object state );

		internal abstract DataQueryResult EndExecuteDataQueryIndexed( SysIAsyncResult asyncResult );

		internal abstract SysIAsyncResult BeginExecuteFindQueryIndexed( FindQueryParameters queryParameters, SysAsyncCallback callback, object state );

		internal abstract FindQueryResult EndExecuteFindQueryIndexed( SysIAsyncResult asyncResult );

		internal abstract SysIAsyncResult BeginExecuteGroupCountQueryIndexed( GroupCountQueryParameters queryParameters, SysAsyncCallback callback, object state );

		internal abstract GroupCountQueryResult EndExecuteGroupCountQueryIndexed( SysIAsyncResult asyncResult );

		internal abstract SysIAsyncResult BeginExecuteStatQueryIndexed( StatQueryParameters queryParameters, SysAsyncCallback callback, object state );

		internal abstract StatQueryResult EndExecuteStatQueryIndexed( SysIAsyncResult asyncResult );

		internal IndexDataSourceProvider()
		{
		}

		protected override void Initialize()
		{
			// Group counting without find support is rejected at startup. For example, a subclass
			// that overrides CanGroupCount to true but leaves CanFind false throws here.
			if( this.CanGroupCount && !this.CanFind )
			{
				throw new DataInternalException();
			}

			// The helper is created with an empty default sort order before base.Initialize runs,
			// so any query issued during base initialization already has a helper to route
			// through.
			m_indexHelper = new IndexHelper( this, LinqEnumerable.Empty<SysComponentModelSortDescription>() );

			base.Initialize();
		}

		protected sealed override IEnumerable<SysComponentModelSortDescription> GetPrimaryKeyInfo()
		{
			// The only primary key is the reserved index key property name, in ascending order.
			yield return new SysComponentModelSortDescription( "#@@_INDEX_KEY_@@#", SysComponentModelListSortDirection.Ascending );
		}

		protected sealed override IEnumerable<FilterOperator> GetSupportedFilterOperators( SysType dataType )
		{
			// No filter operators are offered for any data type, which matches CanFilter being
			// false.
			return LinqEnumerable.Empty<FilterOperator>();
		}

		internal sealed override bool IsSortOrderSupported( IEnumerable<SysComponentModelSortDescription> sortOrder )
		{
			// The reserved index key is removed before the check. Only the remaining descriptions
			// go to the base. For example, [index key asc, Name desc] is judged on [Name desc]. A
			// list holding only the index key, or an empty list, is accepted directly.
			var sortOrderNoIndex = sortOrder.Where( sd => !SysStringComparer.Ordinal.Equals( sd.PropertyName, "#@@_INDEX_KEY_@@#" ) ).ToList();
			if( sortOrderNoIndex.Count == 0 )
			{
				return true;
			}

			return base.IsSortOrderSupported( sortOrderNoIndex );
		}

		internal sealed override bool CanJumpTo( IEnumerable<SysComponentModelSortDescription> properties )
		{
			// The requested properties are ignored; the answer depends only on CanJump, and so on
			// CanFind.
			return this.CanJump;
		}

		internal sealed override bool FindElementMemberType( string memberName, out SysType type )
		{
			// The reserved name has no real member, so its type is reported as IndexKey. Every
			// other name goes to the base lookup.
			if( SysStringComparer.Ordinal.Equals( memberName, "#@@_INDEX_KEY_@@#" ) )
			{
				type = typeof( IndexKey );
				return true;
			}

			return base.FindElementMemberType( memberName, out type );
		}

		internal sealed override SysIAsyncResult BeginExecuteCountQueryCore( CountQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return m_indexHelper.BeginGetItemsCount( queryParameters, callback, state );
		}

		internal sealed override CountQueryResult EndExecuteCountQueryCore( SysIAsyncResult asyncResult )
		{
			return m_indexHelper.EndGetItemsCount( asyncResult );
		}

		internal sealed override SysIAsyncResult BeginExecuteDataQueryCore( DataQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return m_indexHelper.BeginGetItems( queryParameters, callback, state );
		}

		internal sealed override DataQueryResult EndExecuteDataQueryCore( SysIAsyncResult asyncResult )
		{
			// The helper returns IndexDataObject entries. Cast throws InvalidCastException if any
			// entry is another type.
			var result = m_indexHelper.EndGetItems( asyncResult );

			var list = new List<IndexDataItem>();
			foreach( var item in result.Data.Cast<IndexDataObject>() )
			{
				// Objects that are already RawDataItem are reused; anything else is wrapped in a
				// new RawDataItem.
				var dataItem = item.DataObject as RawDataItem;
				if( dataItem == null )
				{
					dataItem = new RawDataItem( item.DataObject );
				}

				// Each key records the query context and the item's index within that result, and
				// it refers back to this provider.
				var primaryKey = new IndexKey( this, item.Context, item.Index );
				var indexItem = new IndexDataItem( dataItem, primaryKey );

				list.Add( indexItem );
			}

			// Inline and total counts carry over unchanged; only the data list is replaced.
			return new DataQueryResult( list, result.InlineCount, result.TotalCount );
		}

		internal sealed override SysIAsyncResult BeginExecuteGroupCountQueryCore( GroupCountQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return m_indexHelper.BeginGetGroupCount( queryParameters, callback, state );
		}

		internal sealed override GroupCountQueryResult EndExecuteGroupCountQueryCore( SysIAsyncResult asyncResult )
		{
			return m_indexHelper.EndGetGroupCount( asyncResult );
		}

		internal sealed override SysIAsyncResult BeginExecuteStatQueryCore( StatQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return m_indexHelper.BeginGetStatValue( queryParameters, callback, state );
		}

		internal sealed override StatQueryResult EndExecuteStatQueryCore( SysIAsyncResult asyncResult )
		{
			return m_indexHelper.EndGetStatValue( asyncResult );
		}

		internal sealed override bool TryWrapDataObject( object item, out RawDataItem dataItem )
		{
			var indexDataItem = item as IndexDataItem;

			// An IndexDataItem is unwrapped so the base wraps its child, not the index layer.
			var childDataItem = ( ( indexDataItem != null ) ? indexDataItem.ChildDataItem : item );
			if( !base.TryWrapDataObject( childDataItem, out dataItem ) )
			{
				return false;
			}

			// A new wrapper is built when there was none, or when the base produced a different
			// object than the child. Its key uses DataQueryContext.None and no index. Otherwise
			// the existing wrapper and its key are kept.
			if( ( indexDataItem == null ) || !object.Equals( childDataItem, dataItem ) )
			{
				var primaryKey = new IndexKey( this, DataQueryContext.None );
				indexDataItem = new IndexDataItem( dataItem, primaryKey );
			}

			dataItem = indexDataItem;
			return true;
		}

		internal sealed override bool TryUnwrapDataObject( RawDataItem dataItem, out object item )
		{
			// Only IndexDataItem values can be unwrapped; any other input yields a null item and
			// false.
			var indexDataItem = dataItem as IndexDataItem;
			if( indexDataItem != null )
			{
				return base.TryUnwrapDataObject( indexDataItem.ChildDataItem, out item );
			}

			item = null;
			return false;
		}

		internal sealed override bool TryUnwrapLayer( RawDataItem dataItem, out object item )
		{
			// The index layer returns the item itself. This succeeds for any non-null input and
			// fails only for null.
			item = dataItem;
			return ( dataItem != null );
		}

		/// <summary>
		/// An adapter that maps the helper's protected hooks onto the owning provider's internal
		/// Indexed methods and capability checks.
		/// </summary>
		private class IndexHelper : IndexDataSourceProviderHelper
		{
			internal IndexHelper( IndexDataSourceProvider dataSourceProvider, IEnumerable<SysComponentModelSortDescription> defaultSortOrder )
				: base( defaultSortOrder )
			{
				if( dataSourceProvider == null )
					throw new ArgumentNullException( "dataSourceProvider" );

				m_dataSourceProvider = dataSourceProvider;
			}

			protected override bool CanFind
			{
				get
				{
					return m_dataSourceProvider.CanFind;
				}
			}

			/// <summary>
			/// This sort check goes through the provider's IsSortOrderSupported, which ignores the
			/// reserved index key.
			/// </summary>
			protected override bool CanSortBy( IEnumerable<SysComponentModelSortDescription> sortOrder )
			{
				return m_dataSourceProvider.IsSortOrderSupported( sortOrder );
			}

			protected override SysIAsyncResult BeginCountQuery( CountQueryParameters queryParameters, SysAsyncCallback callback, object state )
			{
				return m_dataSourceProvider.BeginExecuteCountQueryIndexed( queryParameters, callback, state );
			}

			protected override CountQueryResult EndCountQuery( SysIAsyncResult asyncResult )
			{
				return m_dataSourceProvider.EndExecuteCountQueryIndexed( asyncResult );
			}

			protected override SysIAsyncResult BeginDataQuery( DataQueryParameters queryParameters, SysAsyncCallback callback, object state )
			{
				return m_dataSourceProvider.BeginExecuteDataQueryIndexed( queryParameters, callback, state );
			}

			protected override DataQueryResult EndDataQuery( SysIAsyncResult asyncResult )
			{
				return m_dataSourceProvider.EndExecuteDataQueryIndexed( asyncResult );
			}

			protected override SysIAsyncResult BeginFindQuery( FindQueryParameters queryParameters, SysAsyncCallback callback, object state )
			{
				return m_dataSourceProvider.BeginExecuteFindQueryIndexed( queryParameters, callback, state );
			}

			protected override FindQueryResult EndFindQuery( SysIAsyncResult asyncResult )
			{
				return m_dataSourceProvider.EndExecuteFindQueryIndexed( asyncResult );
			}

			protected override SysIAsyncResult BeginGroupCountQuery( GroupCountQueryParameters queryParameters, SysAsyncCallback callback, object state )
			{
				return m_dataSourceProvider.BeginExecuteGroupCountQueryIndexed( queryParameters, callback, state );
			}

			protected override GroupCountQueryResult EndGroupCountQuery( SysIAsyncResult asyncResult )
			{
				return m_dataSourceProvider.EndExecuteGroupCountQueryIndexed( asyncResult );
			}

			protected override SysIAsyncResult BeginStatQuery( StatQueryParameters queryParameters, SysAsyncCallback callback, object state )
			{
				return m_dataSourceProvider.BeginExecuteStatQueryIndexed( queryParameters, callback, state );
			}

			protected override StatQueryResult EndStatQuery( SysIAsyncResult asyncResult )
			{
				return m_dataSourceProvider.EndExecuteStatQueryIndexed( asyncResult );
			}

			private IndexDataSourceProvider m_dataSourceProvider;
		}

		/// <summary>
		/// Assigned in Initialize; every Core query method dereferences it.
		/// </summary>
		private IndexHelper m_indexHelper;
	}
}
