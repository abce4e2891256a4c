/*
 * Specializes the reactive enumerator for grouped data paths: a caller can swap the template used
 * to build dummy items, replace the fetch decision with a delegate, and have item and sort
 * positions cut back to a collapsed group's depth. SetItemTemplateOverride and
 * ClearItemTemplateOverride bracket the work whose dummies should share one template, since the
 * override stays active until cleared. When ShouldPerformFetchDelegate is null the base class
 * decides whether to fetch. The current context always comes from the helper passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
	internal class ReactiveDataPathEnumerator : ReactiveEnumerator<DataPath>
	{
		// *************************************** PUBLIC PROPERTIES ***************************************

		internal Func<DataPath, bool> ShouldPerformFetchDelegate { get; set; }

		// *************************************** CONSTRUCTORS & METHODS ***************************************

		internal ReactiveDataPathEnumerator( IAsyncEnumerator<DataPath> childEnumerator, DataItemFactory<DataPath> dataItemFactory, INotifyDataSourceChanged dataSourceChanged, IContextHelper dataHelper,
			ThrottlingHandler throttlingHandler )
			: base( childEnumerator, dataItemFactory, dataSourceChanged, throttlingHandler )
		{
			if( dataHelper == null )
				throw new ArgumentNullException( "dataHelper" );

			this.m_dataHelper = dataHelper;
		}

		public void SetItemTemplateOverride( DataPath itemTemplate )
		{
			// The flag is kept apart from the template so that a null template can still be forced
			// as the override.
			this.m_itemTemplateOverride = itemTemplate;
			this.m_useItemTemplateOverride = true;
		}

		public void ClearItemTemplateOverride()
		{
			this.m_itemTemplateOverride = null;
			this.m_useItemTemplateOverride = false;
		}

		protected override DataPath CreateDummyItem( DataPath templateItem )
		{
			// While an override is set, it replaces whatever template the base class passes in, so
			// every dummy created before ClearItemTemplateOverride uses the same template.
			if( this.m_useItemTemplateOverride )
				return base.CreateDummyItem( this.m_itemTemplateOverride );

			return base.CreateDummyItem( templateItem );
		}

		protected override bool ShouldPerformFetch( DataPath item )
		{
			// A null delegate falls back to the base rule; otherwise the delegate alone decides,
			// without consulting the base class.
			if( this.ShouldPerformFetchDelegate == null )
				return base.ShouldPerformFetch( item );
			else
				return this.ShouldPerformFetchDelegate( item );
		}

		protected override bool DummyDependOn( DataPath doesThisDummy, DataPath dependOnThisOne )
		{
			// Besides the base rule, a dummy depends on any path it is an ancestor of.
			return doesThisDummy.IsAncestorOf( dependOnThisOne ) || base.DummyDependOn( doesThisDummy, dependOnThisOne );
		}

		protected override DataPath CreateDummyTemplate( DataSourceContext context, SourcePosition sourcePosition )
		{
			DataPath dummyTemplate = base.CreateDummyTemplate( context, sourcePosition );

			if( dummyTemplate == null )
			{
				if( sourcePosition is SortPosition )
				{
					// Temporarily create dummy DataItems to represent the SortPosition
					dummyTemplate = CreatePathFromSortPosition( context.GroupContext, ( SortPosition )sourcePosition );

					dummyTemplate = dummyTemplate.ParentPath;
				}
			}

			return dummyTemplate;
		}

		// Get a new SourcePosition from position.  The new position is used to create dummy items.
		protected override SourcePosition GetNewSourcePosition( DataSourceContext context, SourcePosition position )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );

			ItemPosition itemPosition = position as ItemPosition;
			if( itemPosition != null )
				return GetNewItemPosition( context.GroupContext, itemPosition );

			SortPosition sortPosition = position as SortPosition;
			if( sortPosition != null )
				return GetNewSortPosition( context.GroupContext, sortPosition );

			// Positions other than item and sort positions are left to the base class.
			return base.GetNewSourcePosition( context, position );
		}

		protected sealed override DataSourceContext GetCurrentContext()
		{
			return this.m_dataHelper.GetContext();
		}

		private static ItemPosition GetNewItemPosition( DataSourceGroupContext context, ItemPosition position )
		{
			if( position == null )
				throw new ArgumentNullException( "position" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			// Nothing has changed; we don't have to 
			// adjust the position.

			if( context.AnyCollapsedGroup == false )
				return position;

			// An ItemPosition reaching this point must hold a DataPath; any other item type is
			// treated as an internal error.
			var item = position.Item as DataPath;
			if( item == null )
				throw new DataInternalException();

			int depth = ReactiveDataPathEnumerator.GetCollapsedDepth( context, item );
			// A collapsed depth of zero or less leaves the position unchanged; otherwise the
			// position is rebuilt on the item's ancestor path of that depth.
			if( depth <= 0 )
				return position;

			return new ItemPosition( item.CreateAncestorPath( depth ) );
		}

		private static SortPosition GetNewSortPosition( DataSourceGroupContext context, SortPosition position )
		{
			if( position == null )
				throw new ArgumentNullException( "position" );
			if( context == null )
				throw new ArgumentNullException( "context" );

			// Nothing has changed; we don't have to 
			// adjust the position.

			if( context.AnyCollapsedGroup == false )
				return position;

			var item = ReactiveDataPathEnumerator.CreatePathFromSortPosition( context, position );
			int depth = ReactiveDataPathEnumerator.GetCollapsedDepth( context, item );
			if( depth <= 0 )
				return position;

			// Only the first depth sort values are kept, e.g. three sort values with a collapsed
			// depth of 2 give a position on the first two, with the same sorting reference and
			// start position.
			return new SortPosition( position.SortingReference, position.SortValues.Take( depth ).ToList(), position.StartPosition );
		}

		private static int GetCollapsedDepth( DataSourceGroupContext context, DataPath path )
		{
			GroupLevelCollection groups = context.GroupCollections;
			return groups.GetCollapsedDepth( path );
		}

		private static DataPath CreatePathFromSortPosition( DataSourceGroupContext context, SortPosition sortPosition )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );
			if( sortPosition == null )
				throw new ArgumentNullException( "sortPosition" );

			// We might have a sort position with less (or more) sort values than 
			// there currently are groups.

			int sortValueCount = sortPosition.SortValues.Count;
			// Example: four sort values and two group descriptions give a two-item path, while one
			// sort value and three groups give a one-item path; each item wraps the sort value of
			// its level.
			int count = Math.Min( sortValueCount, context.GroupDescriptions.Count );
			var dataItems = new DataItem[ count ];

			for( int i = 0; i < count; i++ )
			{
				dataItems[ i ] = new GroupDataItem( sortPosition.SortValues[ i ] );
			}

			return new DataPath( dataItems );
		}

		private readonly IContextHelper m_dataHelper;
		private DataPath m_itemTemplateOverride;
		private bool m_useItemTemplateOverride;
	}
}
