using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
    /// <summary>
    /// Serves queries from an in-memory collection. Access to the small cache of sorted and
    /// filtered indexes is serialized through m_syncRoot.
    /// </summary>
    public sealed class ListDataSourceProvider : SyncDataSourceProvider
    {
        /// <summary>
        /// The number of sorted indexes kept at once. Each one holds a sorted copy of the item
        /// references, so memory grows with this number times the collection size.
        /// </summary>
        private const int MaximumIndexCount = 3;
        private readonly LinkedList<ListDataItemIndex> m_indexes = new LinkedList<ListDataItemIndex>();
        private readonly object m_syncRoot = new object();
        private readonly IEnumerable m_originalDataSource;
        private readonly ListDataItemCollection m_collection;

        public ListDataSourceProvider( IEnumerable dataSource )
        {
            if( dataSource == null )
                throw new ArgumentNullException( "dataSource" );
            m_originalDataSource = dataSource;
            var collection = new DataSourceCollection( dataSource );
            m_collection = new ListDataItemCollection( collection );
        }

        public override bool CanSkip
        {
            get
            {
                return true;
            }
        }

        public override bool CanFilter
        {
            get
            {
                return true;
            }
        }

        public override bool CanJumpToItem
        {
            get
            {
                return true;
            }
        }

        public override bool CanJump
        {
            get
            {
                return true;
            }
        }

        public override bool CanFilterGroup
        {
            get
            {
                return true;
            }
        }

        public override bool CanCount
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
                return true;
            }
        }

        public override bool CanCalculateStats
        {
            get
            {
                return true;
            }
        }

        protected internal override Type ElementType
        {
            get
            {
                return m_collection.ElementType;
            }
        }

        internal override bool CanFilterPredicate
        {
            get
            {
                return true;
            }
        }

        internal IEnumerable DataSource
        {
            get
            {
                return m_originalDataSource;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The handlers are attached here rather than in the constructor. Collection and item
            // changes are therefore mirrored into the indexes only after Initialize has run.
            m_collection.CollectionChanged += this.OnNotifyCollectionChanged;
            m_collection.ItemChanged += this.OnNotifyItemChanged;
        }

        protected override IEnumerable<SortDescription> GetPrimaryKeyInfo()
        {
            // Return the primary key property information defined by the raw data item collection.
            yield return m_collection.PrimaryKeyInfo.Field;
        }

        protected override CountQueryResult ExecuteCountQuery( CountQueryParameters queryParameters )
        {
            CountQueryResult queryResult;
            if( TryHandleSingleItemCountQuery( queryParameters, out queryResult ) )
                return queryResult;

            return HandleRegularCountQuery( queryParameters );
        }

        protected override DataQueryResult ExecuteDataQuery( DataQueryParameters queryParameters )
        {
            DataQueryResult queryResult;
            if( TryHandleSingleItemDataQuery( queryParameters, out queryResult ) )
                return queryResult;

            return HandleRegularDataQuery( queryParameters );
        }

        protected override GroupCountQueryResult ExecuteGroupCountQuery( GroupCountQueryParameters queryParameters )
        {
            GroupCountQueryResult queryResult;
            if( TryHandleSingleItemGroupCountQuery( queryParameters, out queryResult ) )
                return queryResult;

            return HandleRegularGroupCountQuery( queryParameters );
        }

        protected override StatQueryResult ExecuteStatQuery( StatQueryParameters queryParameters )
        {
            StatQueryResult queryResult;
            if( TryHandleSingleItemStatQuery( queryParameters, out queryResult ) )
                return queryResult;

            return HandleRegularStatQuery( queryParameters );
        }

        protected override IEnumerable<Type> GetSupportedStatFunctions( Type dataType )
        {
            // A null data type yields no functions.
            if( dataType != null )
            {
                // This provider supports all StatFunction types for all data types.
                yield return typeof( StatFunction );
            }
        }

        protected override void OnInvalidateData()
        {
            m_collection.Reset();
        }

        protected override void OnInvalidateDataObjects( IEnumerable<ItemChangedDescription> itemsChanged )
        {
            OnItemsChanged( itemsChanged );
        }

        protected override void OnDataObjectsAdded( IEnumerable<object> itemsAdded )
        {
            // Since the data items collection also have an event handler to do the updates to change done 
            // directly to the DataSourceCollection, the OnNotifyCollectionChanged method will be called when the
            // SynchronizeCollections method is called.
            m_collection.Synchronize();
        }

        protected override void OnDataObjectsRemoved( IEnumerable<object> itemsRemoved )
        {
            // Since the data items collection also have an event handler to do the updates to change done 
            // directly to the DataSourceCollection, the OnNotifyCollectionChanged method will be called when the
            // SynchronizeCollections method is called.
            m_collection.Synchronize();
        }

        internal override bool IsStatFunctionSupportedNatively( StatFunction statFunction )
        {
            if( statFunction == null )
                return false;

            // StatFunctions that require the accumulation of items that don't have any pre-requisites (e.g. the CustomStatFunction)
            // will always be calculated natively, since this will always be the most efficient option.
            return ( statFunction.RequiresAccumulation )
                && ( ( statFunction.PrerequisiteFunctions == null ) || ( statFunction.PrerequisiteFunctions.Length <= 0 ) );
        }

        internal override bool FindElementMemberType( string memberName, out Type type )
        {
            var pkInfo = m_collection.PrimaryKeyInfo;
            if( memberName == pkInfo.Field.PropertyName )
            {
                type = pkInfo.Type;
                return true;
            }

            return base.FindElementMemberType( memberName, out type );
        }

        // WrapDataObject and UnwrapLayer are not strictly required by this data source provider since the raw
        // data item layer is skipped entirely. However, in order to simplify the code elsewhere, we are overriding
        // these two methods in order to provide a mapping between user objects and raw data items.

        internal override bool TryWrapDataObject( object item, out RawDataItem dataItem )
        {
            // A RawDataItem is passed through as its own wrapper. Any other object is looked up in
            // the collection.
            dataItem = item as RawDataItem;
            if( dataItem != null )
                return true;

            return TryGetItem( item, out dataItem );
        }

        internal override bool TryUnwrapLayer( RawDataItem dataItem, out object item )
        {
            item = dataItem;
            return dataItem != null;
        }

        private ListDataItemEnumerable GetDataItems( DataQueryParameters queryParameters, ListDataItemIndex index,
            IEnumerable<SortDescription> sortOrder, bool reverseOrder )
        {
            // This should never be called if there is a filter group since this is only used to return actual
            // data items and not group counts.

            if( index == null )
                throw new ArgumentNullException( "index" );
            if( sortOrder == null )
                throw new ArgumentNullException( "sortOrder" );

            ListDataItemEnumerable dataItems;
            if( queryParameters.ItemJump != null )
            {
                // If there is a item jump then the values for the jump could be retrieved from the item specified.
                var startingItem = queryParameters.ItemJump.Item as RawDataItem;
                if( startingItem == null )
                    throw new DataInternalException( "An attempt was made to jump to an unknown item." );
                // The jump position is taken from the starting item's values for each sort member,
                // in sort order.
                IEnumerable<object> values = GetMemberValues( startingItem, sortOrder );
                dataItems = index.GetDataItems( values, reverseOrder );
            }
            else if( queryParameters.Jump != null )
            {
                var jump = queryParameters.Jump;
                var jumpStart = jump.StartPosition;
                IEnumerable<object> values = GetJumpValues( jump.Values );

                // Inline count is always calculated before the start position (based on the sorting order) of the values.
                bool countBeforeStart = ( jumpStart == JumpStartPosition.Before );
                // When the jump starts Before, the jump point itself is excluded from the inline
                // count.
                dataItems = index.GetDataItems( values, reverseOrder, !countBeforeStart );
            }
            else
            {
                dataItems = index.GetDataItems( reverseOrder );
            }

            return dataItems;
        }

        private IEnumerable<long> GetGroupCount( JumpRequest jumpRequest, FilterGroupRequest filterGroupRequest,
            ListDataItemIndex index, int levelCount, bool reverseOrder )
        {
            if( index == null )
                throw new ArgumentNullException( "index" );

            IEnumerable<int> groupCount;
            // Both a jump and a filter group may be combined here, but a jump with no filter
            // group, or a filter group with no jump, uses its own overload. The counts are widened
            // to long for the result.
            if( jumpRequest != null && filterGroupRequest != null )
            {
                // If both a jump request and a filter group request are included then use the GetGroupCount overload that
                // takes both of these options.
                var jumpStart = jumpRequest.StartPosition;
                IEnumerable<object> jumpValues = GetJumpValues( jumpRequest.Values );

                // Inline count is always calculated before the start position (based on the sorting order) of the values.
                bool countBeforeJumpValues = ( jumpStart == JumpStartPosition.Before );
                IEnumerable<object> filterValues = GetFilterGroupValues( filterGroupRequest.Values );
                groupCount = index.GetGroupCount( levelCount, filterValues, jumpValues, reverseOrder, !countBeforeJumpValues );
            }
            else if( jumpRequest != null )
            {
                var jumpStart = jumpRequest.StartPosition;
                IEnumerable<object> jumpValues = GetJumpValues( jumpRequest.Values );

                // Inline count is always calculated before the start position (based on the sorting order) of the values.
                bool countBeforeJumpValues = ( jumpStart == JumpStartPosition.Before );
                groupCount = index.GetGroupCount( levelCount, jumpValues, reverseOrder, !countBeforeJumpValues );
            }
            else if( filterGroupRequest != null )
            {
                IEnumerable<object> filterValues = GetFilterGroupValues( filterGroupRequest.Values );
                groupCount = index.GetGroupCount( levelCount, filterValues );
            }
            else
            {
                groupCount = index.GetGroupCount( levelCount );
            }

            return groupCount.Select( count => Convert.ToInt64( count ) );
        }

        private ListDataItemIndex GetIndex( FilterRequest filterRequest )
        {
            // This method is called only when we do not need a sorted index. This is, for example, the case when we
            // want to count the number of items.
            Predicate<object> filter;
            FilterExpressionBase filterExpression;
            GetFilter( filterRequest, out filter, out filterExpression );

            // allowSubset is true, since we do not care about the sorting order.
            return GetIndex( null, null, filter, filterExpression, true );
        }

        private ListDataItemIndex GetIndex( SortRequest sortRequest, FilterRequest filterRequest, bool allowSubset, out bool reversedOrder )
        {
            reversedOrder = false;
            if( sortRequest == null )
                return GetIndex( filterRequest );

            var sortOrder = sortRequest.SortDescriptions;

            // The default IComparer will just implement a straight comparison with no allowance for any null values.
            // If a custom comparer is used in a RawDataItemIndex instance then, where appropriate, it should wrap an instance of DefaultComparer to handle the comparisons of null values.
            IComparer baseComparer = new NullComparer( new DefaultComparer() );
            // One null-aware comparer is used for each requested sort member.
            var groupValueComparers = Enumerable.Repeat( baseComparer, sortOrder.Count );

            Predicate<object> filter;
            FilterExpressionBase filterExpression;
            GetFilter( filterRequest, out filter, out filterExpression );

            var index = GetIndex( sortOrder, groupValueComparers, filter, filterExpression, allowSubset );
            reversedOrder = IsSortOrderReversed( index, sortOrder );
            return index;
        }

        private ListDataItemIndex GetIndex( IEnumerable<SortDescription> sortOrder, IEnumerable<IComparer> groupValueComparers,
            Predicate<object> filter, FilterExpressionBase filterExpression, bool allowSubset )
        {
            // Find an appropriate index in the list of indexes, and return it, if there is any.
            for( var indexNode = m_indexes.First; indexNode != null; indexNode = indexNode.Next )
            {
                var index = indexNode.Value;
                var config = index.Configuration;

                // Filters match by reference equality only. Two equivalent predicates or
                // expressions built as separate objects produce separate indexes, and each one
                // counts against the cache limit.
                if( config.Filter == filter && config.FilterExpression == filterExpression )
                {
                    // If sortOrder is null, then sorted order does not matter, so the filter and/or the filter expression match, so
                    // the index can be returned.
                    //
                    // If allowSubset is true, we compare just that the left parts of both sort orders are equal.
                    // Otherwise we compare if sort orders are equal.
                    if( ( sortOrder == null ) ||
                        ( allowSubset && IsSubsetSortOrder( index, sortOrder ) ) ||
                        ( !allowSubset && IsExactSortOrder( index, sortOrder ) ) )
                    {
                        // If the found index was not the first in the list, move it up by one position.
                        if( indexNode.Previous != null )
                        {
                            var firstNode = indexNode.Previous;
                            m_indexes.Remove( index );
                            m_indexes.AddBefore( firstNode, index );
                        }

                        return index;
                    }
                }
            }

            const int maximumIndexCount = MaximumIndexCount;

            // Either no index was found, or there are already three indexes. If there are already three indexes, then remove the last
            // index.
            while( m_indexes.Count >= maximumIndexCount && m_indexes.Count > 0 )
            {
                m_indexes.RemoveLast();
            }

            var groupValueComparersList = new List<IComparer>();
            if( groupValueComparers != null )
            {
                groupValueComparersList.AddRange( groupValueComparers );
            }

            var sortOrderList = new List<SortDescription>();
            if( sortOrder != null )
            {
                sortOrderList.AddRange( sortOrder );
            }

            // We do not care about the sorting order, and sort order passed, now, to the RawDataItemIndex constructor is empty so,
            // let's add to the sort order all primary key members that are missing.
            if( allowSubset || sortOrderList.Count == 0 )
            {
                // Add to the sortOrder list the missing members that form the primary key.

                foreach( var pkInfo in this.PrimaryKeyInfo )
                {
                    if( !sortOrderList.Select( item => item.PropertyName ).Contains( pkInfo.PropertyName ) )
                    {
                        // On ajoute la primary key aux membres utilisés pour le tri, parce qu'il est important de la garder le plus à gauche possible
                        // pour des jumpings rapides!
                        sortOrderList.Add( pkInfo );
                        // One comparer is added for each appended key member, so the comparer list
                        // stays the same length as the sort order list.
                        groupValueComparersList.Add( new NullComparer( new DefaultComparer() ) );
                    }
                }
            }
            var config = new ListDataItemIndexConfiguration( sortOrderList, groupValueComparersList, filter, filterExpression, m_collection.ElementType, GetElementMemberType );

            var newIndex = new ListDataItemIndex( m_collection, config );
            m_indexes.AddFirst( newIndex );

            return newIndex;
        }

        private static IEnumerable<RawDataItem> Skip( IEnumerable<RawDataItem> dataItems, SkipRequest request,
            ItemJumpRequest startPosition )
        {
            // If there is a skip count, skip that number of items. When the first item is not the item jumped to,
            // one item less is skipped.
            long skipCount = ( request != null ) ? request.Count : 0;
            // With an item jump, the enumeration can start either on the jumped-to item or just
            // past it. When the first item is not the jump item, that position already counts as
            // one step, so one fewer item is skipped. For example, a skip of 3 whose first item
            // differs skips only 2.
            if( startPosition != null && skipCount > 0 )
            {
                // Only the first element is read here. The sequence is enumerated again afterward
                // by Skip and Take.
                var firstItem = dataItems.GetEnumerator();
                if( firstItem.MoveNext() && !Equals( firstItem.Current, startPosition.Item ) )
                {
                    skipCount--;
                }
            }

            // Enumerable.Skip takes an int, so a long count is consumed in chunks of at most
            // int.MaxValue. For example, a count of int.MaxValue + 5 becomes two Skip calls, one
            // of int.MaxValue and one of 5.
            while( skipCount > 0 )
            {
                int count = ( skipCount > int.MaxValue ) ? int.MaxValue : Convert.ToInt32( skipCount );
                dataItems = dataItems.Skip( count );
                skipCount -= count;
            }

            return dataItems;
        }

        private static IEnumerable<RawDataItem> Take( IEnumerable<RawDataItem> dataItems, TakeRequest request )
        {
            if( request != null )
            {
                dataItems = dataItems.Take( request.Count );
            }
            return dataItems;
        }

        private static void GetFilter( FilterRequest request, out Predicate<object> filter, out FilterExpressionBase filterExpression )
        {
            if( request != null )
            {
                filter = request.Filter;
                filterExpression = request.Expression;
            }
            else
            {
                filter = null;
                filterExpression = null;
            }
        }

        private static bool IsExactSortOrder( ListDataItemIndex index, IEnumerable<SortDescription> sortOrder )
        {
            bool reverseOrder;
            return IsExactSortOrder( index, sortOrder, out reverseOrder );
        }

        private static bool IsSubsetSortOrder( ListDataItemIndex index, IEnumerable<SortDescription> sortOrder )
        {
            bool reverseOrder;
            return IsSubsetSortOrder( index, sortOrder, out reverseOrder );
        }

        private static bool IsExactSortOrder( ListDataItemIndex index, IEnumerable<SortDescription> sortOrder,
            out bool reversed )
        {
            reversed = false;

            // The index must be a subset of the sort order. Since we already check that, we just have to verify that
            // the counts are equal.
            return IsSubsetSortOrder( index, sortOrder, out reversed )
                && ( index.Configuration.SortOrder.Count == sortOrder.Count() );
        }

        private static bool IsSubsetSortOrder( ListDataItemIndex index, IEnumerable<SortDescription> sortOrder, out bool reversed )
        {
            reversed = false;
            var indexSortOrder = index.Configuration.SortOrder;

            // An index with no sort members matches only an empty requested sort order.
            if( indexSortOrder.Count <= 0 )
                return !sortOrder.Any();

            bool? reverse = null;
            int counter = 0;
            // Each requested member must equal the index member at the same position. A request
            // longer than the index fails, while a shorter one is a prefix match.
            foreach( var s in sortOrder )
            {
                if( counter >= indexSortOrder.Count )
                    return false;

                var indexSortDescription = indexSortOrder[counter];

                if( s.PropertyName != indexSortDescription.PropertyName )
                    return false;

                // Compare the direction of the sort to the direction of the index.
                var r = ( s.Direction != indexSortDescription.Direction );

                // If the reversal determination was already made, then verify the next comparison is coherent with the
                // previous comparison.
                if( reverse.HasValue )
                {
                    if( r != reverse.Value )
                        return false;
                }
                else
                {
                    reverse = r;
                }
                counter++;
            }

            // At this point, the subset is equal. The return value is such that when true, the reversed is always determined.
            reversed = reverse.GetValueOrDefault( false );
            return true;
        }

        private static bool IsSortOrderReversed( ListDataItemIndex index, IEnumerable<SortDescription> sortOrder )
        {
            bool reversed;
            // The return value is ignored. This relies on the index having been chosen for this
            // sort order, so the reversal flag has already been computed against a matching
            // prefix.
            IsSubsetSortOrder( index, sortOrder, out reversed );

            // We don't need the isSubsetSortOrder return value since this method only returns true if the provided sortproperties and the
            // index sort properties are the same.
            return reversed;
        }

        private static IEnumerable<object> GetMemberValues( RawDataItem dataItem,
            IEnumerable<SortDescription> sortOrder )
        {
            return sortOrder.Select( sort => dataItem.GetDataMemberValue( sort.PropertyName ) );
        }

        private static IEnumerable<object> GetJumpValues( IEnumerable<JumpValue> values )
        {
            foreach( var value in values )
            {
                yield return value.Value;
            }
        }

        private static IEnumerable<JumpValue> CreateJumpValues( IEnumerable<object> values )
        {
            foreach( var value in values )
            {
                yield return new JumpValue( value );
            }
        }

        private static StatResult GetStatResult( StatFunction statFunction, IEnumerable<RawDataItem> dataItems, long count )
        {
            var enumerator = dataItems.GetEnumerator();
            try
            {
                // Wrap the Accumulate call in a try-catch block, since wrongly-implemented StatFunctions may thow exceptions during this step, and these
                // should be handled further down the chain of command, but not break the lazy statistic calculation mechanism.
                for( long itemIndex = 0; enumerator.MoveNext() && itemIndex < count; itemIndex++ )
                {
                    var dataItem = enumerator.Current;
                    // Source values are read in the order GetSourcePropertyNames returns them, one
                    // array per item.
                    var accumulatedValues = statFunction.GetSourcePropertyNames().Select( spn => dataItem.GetDataMemberValue( spn ) ).ToArray();
                    statFunction.Accumulate( accumulatedValues );
                }

                return statFunction.GetResult();
            }
            catch( Exception ex )
            {
                return new StatResult( ex );
            }
        }

        private static IEnumerable<object> GetFilterGroupValues( IEnumerable<FilterGroupValue> values )
        {
            foreach( var value in values )
            {
                yield return value.Value;
            }
        }

        private static IEnumerable<FilterGroupValue> CreateFilterGroupValues( IEnumerable<object> values )
        {
            foreach( var value in values )
            {
                yield return new FilterGroupValue( value );
            }
        }

        private CountQueryResult HandleRegularCountQuery( CountQueryParameters queryParameters )
        {
            lock( m_syncRoot )
            {
                // regular data query
                bool reverse;
                var index = GetIndex( queryParameters.Sort, queryParameters.Filter, true, out reverse );

                // Starts from the full filtered count. The filter group and jump steps below
                // narrow the count to a range, and the result is the upper bound minus the lower
                // bound.
                long totalCount = index.ItemsCount;
                long filterGroupCount = 0;

                // If the filter group request is included get the total counts for the specified filter group.
                if( queryParameters.FilterGroup != null )
                {
                    var filterValues = GetFilterGroupValues( queryParameters.FilterGroup.Values );

                    // The inline count runs from the start position to the end of the list: taken
                    // from the group's first item (skipStartingItem false) it holds the group and all
                    // after it, taken past the group it holds only the items after it, and the
                    // difference between them is the group size.
                    var preResults = index.GetDataItems( filterValues, reverse, false );
                    totalCount = preResults.InlineCount;

                    var results = index.GetDataItems( filterValues, reverse, true );
                    filterGroupCount = results.InlineCount;
                }

                if( queryParameters.Jump != null )
                {
                    var jump = queryParameters.Jump;
                    var jumpStart = jump.StartPosition;
                    var values = GetJumpValues( jump.Values );

                    // Inline count is always calculated before the start position (based on the sorting order) of the values.
                    bool countBeforeStart = ( jumpStart == JumpStartPosition.Before );
                    var results = index.GetDataItems( values, reverse, !countBeforeStart );
                    var jumpCount = results.InlineCount;

                    // The jump count caps the upper bound. If the jump position falls at or before
                    // the start of the filter group, the range collapses and the resulting count
                    // is 0.
                    if( jumpCount > filterGroupCount )
                        totalCount = Math.Min( jumpCount, totalCount );
                    else
                        totalCount = filterGroupCount;
                }

                // For example, a group spanning positions 10 to 25 gives 15. With a jump count of
                // 20, the bound becomes 20 and the count becomes 10.
                var count = totalCount - filterGroupCount;

                return new CountQueryResult( count );
            }
        }

        private bool TryHandleSingleItemCountQuery(CountQueryParameters queryParameters, out CountQueryResult result)
        {
            result = null;

            // Check for the specific and optimized case where a count query is done on a known single user object.
            // This case is mostly useful to do special handling when the user's data source is a DbDataSourceProvider.
            // Otherwise, the result is either 0 or 1, only.
            // Having this optimization here prevents additional, unnecessary requests to the GascDataSourceProvider.

            // First, we must be able to deduce the primary key value(s) from the filter expression. So, the filter must be defined
            // in terms of the primary keys.
            Predicate<object> filter;
            FilterExpressionBase filterExpression;
            GetFilter( queryParameters.Filter, out filter, out filterExpression );

            // If the user wants to filter data out from a specific Predicate<object> callback, then we cannot optimize using a fast rule.
            // So we can only work when a filter expression is specified. In this context, if the same user object is present in
            // multiple raw data item collections, this will not be a problem.
            if( filter != null || ( filterExpression == null ) )
                return false;

            IEnumerable<object> values;
            if( !TryGetSingleItemPrimaryKeyValues( filterExpression, out values ) )
                return false;

            // Note: here, sortOrder wrapping in GetJumpValues doesn't work because the same sortOrder token
            // can be enumerated several times in this method.
            var jumpValues = CreateJumpValues( values ).ToArray();

            // Second, if there is a Jump request, it must be on the requested primary key value(s). The Jump request must also be categorized
            // and JumpStartPosition.Before, since we do not extend the inline count to include the value of the jump.
            var includeJumpItemInCount = false;

            if( queryParameters.FilterGroup != null )
            {
                // This assumes Sort is not null whenever FilterGroup is set. Each primary key
                // member is located in the sort order, and the filter group value at the same
                // position is collected.
                var sortOrder = queryParameters.Sort.SortDescriptions;
                var filterGroupValues = queryParameters.FilterGroup.Values.ToArray();
                var filterValues = new List<object>();
                foreach( var pkInfo in this.PrimaryKeyInfo )
                {
                    bool isFound = false;
                    for( int j = 0; !isFound && j < sortOrder.Count; j++ )
                    {
                        // Use the same comparison that is used in the RawDataItemIndex.PrimaryKeyComparer.
                        if( sortOrder[j].PropertyName == pkInfo.PropertyName && j < filterGroupValues.Length )
                        {
                            isFound = true;
                            filterValues.Add( filterGroupValues[j] );
                        }
                    }

                    if( !isFound )
                        return false;
                }

                // The filter group must select exactly the same key values as the filter
                // expression, or the shortcut does not apply.
                if( !values.SequenceEqual( filterValues ) )
                    return false;
            }
            else if( queryParameters.Jump != null )
            {
                // If a jump query is included then the jump values must be the same as the accepted filter expression values.
                // This is to ensure consistencies with the ExecuteDataQuery method.
                if( !jumpValues.SequenceEqual( queryParameters.Jump.Values ) )
                    return false;

                includeJumpItemInCount = ( queryParameters.Jump.StartPosition == JumpStartPosition.After );
            }

            // Third, execute a query that returns the previous item and the jump item, and use them to determine the correct
            // result for the count query.

            var sortRequest = new SortRequest( this.PrimaryKeyInfo );
            // Probes in key order. The item just at or before the key position is preItem, and the
            // item after the key is postItem. If the two are equal, or preItem is null, no item
            // has this key.
            var jumpRequest = new JumpRequest( jumpValues, JumpStartPosition.Before );
            var takeRequest = new TakeRequest( 1 );

            var preQueryParameters = new DataQueryParameters( takeRequest, null, sortRequest, null, null, jumpRequest );
            object preItem = ExecuteDataQuery( preQueryParameters ).Data.Cast<object>().SingleOrDefault();

            object postItem = null;
            if( preItem != null )
            {
                var postJumpRequest = new JumpRequest( jumpValues, JumpStartPosition.After );
                var postQueryParameters = new DataQueryParameters( takeRequest, null, sortRequest, null, null, postJumpRequest );
                postItem = ExecuteDataQuery( postQueryParameters ).Data.Cast<object>().SingleOrDefault();
            }

            // An item is counted as 1 only when it exists and the jump does not start after it.
            // Otherwise the count is 0.
            if( includeJumpItemInCount || ( preItem == null ) || ( Equals( preItem, postItem ) ) )
                result = new CountQueryResult( 0 );
            else
                result = new CountQueryResult( 1 );

            return true;
        }

        private DataQueryResult HandleRegularDataQuery( DataQueryParameters queryParameters )
        {
            // none of the optimizations apply, normal behavior from here on
            // If no sort was provided, build a default one
            var sortRequest = queryParameters.Sort;
            IEnumerable<SortDescription> sortOrder;
            if( sortRequest == null )
            {
                // Without a sort request, items are returned in primary key order, which gives a
                // deterministic order.
                sortOrder = PrimaryKeyInfo;
                sortRequest = new SortRequest( sortOrder );
            }
            else
            {
                sortOrder = sortRequest.SortDescriptions;
            }

            bool reverse;
            lock( m_syncRoot )
            {
                var index = GetIndex( sortRequest, queryParameters.Filter, false, out reverse );
                var dataItems = GetDataItems( queryParameters, index, sortOrder, reverse );

                var inlineCount = dataItems.InlineCount;
                var totalCount = dataItems.TotalCount;

                IEnumerable<RawDataItem> results = dataItems;
                results = Skip( results, queryParameters.Skip, queryParameters.ItemJump );
                results = Take( results, queryParameters.Take );
                // Materialized while the lock is still held, so the lazy index enumeration does
                // not run after the indexes may have changed.
                results = results.ToArray();

                return new DataQueryResult( results, inlineCount, totalCount );
            }
        }

        private bool TryHandleSingleItemDataQuery(DataQueryParameters queryParameters, out DataQueryResult result)
        {
            result = null;

            // Check for the specific and optimized case where a data query is done on a known single user object.
            // This case is mostly useful to do special handling when the user's data source is a DbDataSourceProvider.
            // Otherwise, the result is 0 or 1 items, only.
            // Having this optimization here prevents additional, unnecessary requests to the GascDataSourceProvider.

            // First, we must be able to deduce the primary key value(s) from the filter expression. So, the filter must be defined
            // in terms of the primary keys.
            Predicate<object> filter;
            FilterExpressionBase filterExpression;
            GetFilter( queryParameters.Filter, out filter, out filterExpression );

            // If the user wants to filter data out from a specific Predicate<object> callback, then we cannot optimize using a fast rule.
            // So we can only work when a filter expression is specified. In this context, if the same user object is present in
            // multiple raw data item collections, this will not be a problem.
            if( filter != null || ( filterExpression == null ) )
                return false;

            IEnumerable<object> values;
            if( !TryGetSingleItemPrimaryKeyValues( filterExpression, out values ) )
                return false;

            // Note: here, sortOrder wrapping in GetJumpValues doesn't work because the same sortOrder token
            // can be enumerated several times in this method.
            var jumpValues = CreateJumpValues( values ).ToArray();
            bool includeJumpItemInCount = false;

            // Second, if there is an ItemJump request, then the jump item is assumed to be the known single user object
            // (we just assert here) and the data items equal either of [], [item] or [ABSENT ITEM OR ROW] and this forms a
            // the base prefix. We assert by verifying the ItemJump properties.
            if( queryParameters.ItemJump != null )
            {
                // A direct cast is used here, so an ItemJump whose item is not a RawDataItem
                // throws. GetDataItems raises a DataInternalException in that case instead.
                var startingItem = (RawDataItem) queryParameters.ItemJump.Item;
                var pkValues = PrimaryKeyInfo.Select( pk => startingItem.GetDataMemberValue( pk.PropertyName ) );
                if( !values.SequenceEqual( pkValues ) )
                    return false;
            }
            // Else, if there is a Jump request, it must be on the requested primary key value(s). The Jump request must also be categorized
            // and JumpStartPosition.After. And then, the data items equal either of [] or [item].
            else if( queryParameters.Jump != null )
            {
                // If a jump query is included then the jump values must be the same as the accepted filter expression values.
                // This is to ensure consistencies with the ExecuteDataQuery method.
                if( !jumpValues.SequenceEqual( queryParameters.Jump.Values ) )
                    return false;

                includeJumpItemInCount = ( queryParameters.Jump.StartPosition == JumpStartPosition.After );
            }

            // Third, execute a query that returns the previous item and the jump item, and use them to determine the correct result.
            var sortRequest = new SortRequest( this.PrimaryKeyInfo );
            var jumpRequest = new JumpRequest( jumpValues, JumpStartPosition.Before );
            var takeRequest = new TakeRequest( 1 );

            var preQueryParameters = new DataQueryParameters( takeRequest, null, sortRequest, null, null, jumpRequest );
            object preItem = ExecuteDataQuery( preQueryParameters ).Data.Cast<object>().SingleOrDefault();

            object postItem = null;
            if( preItem != null )
            {
                var postJumpRequest = new JumpRequest( jumpValues, JumpStartPosition.After );
                var postQueryParameters = new DataQueryParameters( takeRequest, null, sortRequest, null, null, postJumpRequest );
                postItem = ExecuteDataQuery( postQueryParameters ).Data.Cast<object>().SingleOrDefault();
            }

            // Fourth, define the result based on whether if each of these cases apply.
            if( ( preItem == null ) || ( Equals( preItem, postItem ) ) )
            {
                result = new DataQueryResult( Enumerable.Empty<object>(), 0, 0 );
            }
            else if( includeJumpItemInCount
                || ( ( queryParameters.Skip != null ) && ( queryParameters.Skip.Count > 0 ) )
                || ( ( queryParameters.Take != null ) && ( queryParameters.Take.Count == 0 ) ) )
            {
                result = new DataQueryResult( Enumerable.Empty<object>(), 1, 1 );
            }
            else
            {
                result = new DataQueryResult( new object[] { preItem }, 1, 1 );
            }

            return true;
        }

        private GroupCountQueryResult HandleRegularGroupCountQuery( GroupCountQueryParameters queryParameters )
        {
            // A group count needs at least one sort level. An empty result is returned without
            // building an index.
            if( ( queryParameters.Sort == null ) || ( queryParameters.Sort.SortDescriptions.Count <= 0 ) )
                return new GroupCountQueryResult( Enumerable.Empty<long>() );

            lock( m_syncRoot )
            {
                bool reverse;
                var index = GetIndex( queryParameters.Sort, queryParameters.Filter, true, out reverse );
                var groupCount = GetGroupCount( queryParameters.Jump, queryParameters.FilterGroup, index, queryParameters.Sort.SortDescriptions.Count, reverse );

                return new GroupCountQueryResult( groupCount );
            }
        }

        private bool TryHandleSingleItemGroupCountQuery( GroupCountQueryParameters queryParameters, out GroupCountQueryResult result )
        {
            result = null;

            // Check for the specific and optimized case where a group count query is done on a known single user object.
            // This case is mostly useful to do special handling when the user's data source is a DbDataSourceProvider.
            // Otherwise, the result is either 0s at each level or 1s at each level, only.
            // Having this optimization here prevents additional, unnecessary requests to the GascDataSourceProvider.

            // First, we must be able to deduce the primary key value(s) from the filter expression. So, the filter must be defined
            // in terms of the primary keys.
            Predicate<object> filter;
            FilterExpressionBase filterExpression;
            GetFilter( queryParameters.Filter, out filter, out filterExpression );

            // If the user wants to filter data out from a specific Predicate<object> callback, then we cannot optimize using a fast rule.
            // So we can only work when a filter expression is specified. In this context, if the same user object is present in
            // multiple raw data item collections, this will not be a problem.
            if( filter != null || ( filterExpression == null ) )
                return false;

            IEnumerable<object> values;
            if( !TryGetSingleItemPrimaryKeyValues( filterExpression, out values ) )
                return false;

            // Note: here, sortOrder wrapping in GetJumpValues doesn't work because the same sortOrder token
            // can be enumerated several times in this method.
            var jumpValues = CreateJumpValues( values ).ToArray();

            // Second, if there is a Jump request, it must be on the requested primary key value(s). The Jump request must also be categorized
            // and JumpStartPosition.Before, since we do not extend the inline count to include the value of the jump.
            var includeJumpItemInCount = false;

            if( queryParameters.FilterGroup != null )
            {
                var sortOrder = queryParameters.Sort.SortDescriptions;
                var filterGroupValues = queryParameters.FilterGroup.Values.ToArray();
                var filterValues = new List<object>();
                foreach( var pkInfo in this.PrimaryKeyInfo )
                {
                    bool isFound = false;
                    for( int j = 0; !isFound && j < sortOrder.Count; j++ )
                    {
                        // Use the same comparison that is used in the RawDataItemIndex.PrimaryKeyComparer.
                        if( sortOrder[j].PropertyName == pkInfo.PropertyName && j < filterGroupValues.Length )
                        {
                            isFound = true;
                            filterValues.Add( filterGroupValues[j] );
                        }
                    }

                    if( !isFound )
                        return false;
                }

                if( !values.SequenceEqual( filterValues ) )
                    return false;
            }
            else if( queryParameters.Jump != null )
            {
                // If a jump query is included then the jump values must be the same as the accepted filter expression values.
                // This is to ensure consistencies with the ExecuteDataQuery method.
                if( !jumpValues.SequenceEqual( queryParameters.Jump.Values ) )
                    return false;

                includeJumpItemInCount = ( queryParameters.Jump.StartPosition == JumpStartPosition.After );
            }

            // Third, execute a query that returns the previous item and the jump item, and use them to determine the correct
            // result for the count query.

            // Execute a DataQuery and use that to determine the groupCount.
            var sortRequest = new SortRequest( this.PrimaryKeyInfo );
            var jumpRequest = new JumpRequest( jumpValues, JumpStartPosition.Before );
            var takeRequest = new TakeRequest( 1 );

            var preQueryParameters = new DataQueryParameters( takeRequest, null, sortRequest, null, null, jumpRequest );
            object preItem = ExecuteDataQuery( preQueryParameters ).Data.Cast<object>().SingleOrDefault();

            object postItem = null;
            if( preItem != null )
            {
                var postJumpRequest = new JumpRequest( jumpValues, JumpStartPosition.After );
                var postQueryParameters = new DataQueryParameters( takeRequest, null, sortRequest, null, null, postJumpRequest );
                postItem = ExecuteDataQuery( postQueryParameters ).Data.Cast<object>().SingleOrDefault();
            }

            // One count is reported per sort level, either all 0 or all 1, following the same
            // rules as the single-item data query.
            var sortOrderCount = ( queryParameters.Sort != null ) ? queryParameters.Sort.SortDescriptions.Count : 0;
            if( includeJumpItemInCount
                || ( preItem == null ) || ( Equals( preItem, postItem ) )
                || ( ( queryParameters.Skip != null ) && ( queryParameters.Skip.Count > 0 ) )
                || ( ( queryParameters.Take != null ) && ( queryParameters.Take.Count == 0 ) ) )
                result = new GroupCountQueryResult( Enumerable.Repeat<long>( 0, sortOrderCount ) );
            else
                result = new GroupCountQueryResult( Enumerable.Repeat<long>( 1, sortOrderCount ) );

            return true;
        }

        private StatQueryResult HandleRegularStatQuery( StatQueryParameters queryParameters )
        {
            var statFunction = queryParameters.Function.StatFunction;

            // Specific case for when the CountFunction includes the null values. In that case, we need a CountQuery in order to identify how many
            // null results there are. This would be a lot cheaper in a database query, but this is more of a fix for the BusinessDataSourceProvider.
            // The PreQuery would need to return the total count of query results, and the AccumulateResults call would need to make a CountQuery (with the FilterGroup if provided)
            // to retrieve that data item count.
            var countFunction = statFunction as CountFunction;
            // A count that includes nulls is answered from a count query, and the stat index cache
            // is bypassed. If the count query returns null, the code falls through to the regular
            // path.
            if( ( countFunction != null ) && ( countFunction.IncludeNullValues ) )
            {
                // Note: The CountQuery could be done using a Task class, in order to parallelize data retrieval. This would only work if
                // the IEnumerable of the DataSourceCollection does not do anything against a UI Control or a Silverlight Service (since both of these
                // must be run in the context of the UI thread). Since we cannot (and shouldn't) test for this, we assume this would be the minority of cases..
                var subCountResult = ExecuteCountQuery( new CountQueryParameters( queryParameters.Sort, queryParameters.Filter, null, queryParameters.FilterGroup ) );
                if( subCountResult != null )
                {
                    StatResult subCountValue;
                    try
                    {
                        // A failure while accumulating becomes an error StatResult rather than an
                        // exception.
                        subCountValue = new StatResult( subCountResult.Count );

                        // Accumulate the result to the value of the null count.
                        countFunction.AccumulateChildResult( subCountValue );
                    }
                    catch( Exception ex )
                    {
                        subCountValue = new StatResult( ex );
                    }
                    return new StatQueryResult( subCountValue );
                }
            }

            IList<object> filterValues = null;
            if( queryParameters.FilterGroup != null )
                filterValues = GetFilterGroupValues( queryParameters.FilterGroup.Values ).ToList();

            lock( m_syncRoot )
            {
                bool reverse;
                var index = GetIndex( queryParameters.Sort, queryParameters.Filter, true, out reverse );

                // A cached value is keyed by stat function and filter group values.
                // ManageDataItems clears every cached value whenever items are added or removed.
                var value = index.GetStatValue( statFunction, filterValues );
                if( value == null )
                {
                    ListDataItemEnumerable results;
                    long totalCount;
                    if( filterValues != null )
                    {
                        results = index.GetDataItems( filterValues, reverse, false );

                        // Get the total count without processing the data. While using two different queries can be inefficient, in most cases, this is counted against
                        // no-index sorted lists, which also optimize the lack of a FilterGroup request.
                        var countResult = ExecuteCountQuery( new CountQueryParameters( queryParameters.Sort, queryParameters.Filter, null, queryParameters.FilterGroup ) );
                        // The total comes from a separate count query, because the filtered
                        // enumeration does not expose the size of the group.
                        totalCount = countResult.Count; 
                    }
                    else
                    {
                        // Read the results from the index.
                        results = index.GetDataItems( reverse );
                        totalCount = results.TotalCount;
                    }

                    // The statistic is not cached in the index, so calculate it from the data items.
                    value = GetStatResult( statFunction, results, totalCount );

                    index.SetStatValue( statFunction, filterValues, value );
                }

                return new StatQueryResult( value );
            }
        }

        private bool TryHandleSingleItemStatQuery( StatQueryParameters queryParameters, out StatQueryResult result )
        {
            result = null;

            // Check for the specific and optimized case where a stat query is done on a known single user object.
            // This case is mostly useful to do special handling when the user's data source is a DbDataSourceProvider.
            // Having this optimization here prevents additional, unnecessary requests to the GascDataSourceProvider.

            // First, we must be able to deduce the primary key value(s) from the filter expression. So, the filter must be defined
            // in terms of the primary keys.
            Predicate<object> filter;
            FilterExpressionBase filterExpression;
            GetFilter( queryParameters.Filter, out filter, out filterExpression );

            // If the user wants to filter data out from a specific Predicate<object> callback, then we cannot optimize using a fast rule.
            // So we can only work when a filter expression is specified. In this context, if the same user object is present in
            // multiple raw data item collections, this will not be a problem.
            if( filter != null || ( filterExpression == null ) )
                return false;

            IEnumerable<object> filterExpressionValues;
            if( !TryGetSingleItemPrimaryKeyValues( filterExpression, out filterExpressionValues ) )
                return false;

            // Second, the filter group values must match.
            if( queryParameters.FilterGroup != null )
            {
                var filterGroupValues = GetFilterGroupValues( queryParameters.FilterGroup.Values );
                // If a filter group is present, it must name the same key values as the
                // expression. The query is then rewritten as a filter group over primary key
                // order, with no filter.
                if( !filterGroupValues.SequenceEqual( filterExpressionValues ) )
                    return false;
            }

            // Third, convert the filter expression values to filter group request and execute a stat query against them.
            var filterGroupValues2 = CreateFilterGroupValues( filterExpressionValues ).ToArray();
            var newSortRequest = new SortRequest( this.PrimaryKeyInfo );
            var newFilterGroupRequest = new FilterGroupRequest( filterGroupValues2 );
            var newQueryParameters = new StatQueryParameters( queryParameters.Function, newSortRequest, null, newFilterGroupRequest );

            // The rewritten query has no filter, so this recursive call never takes the shortcut
            // again.
            result = ExecuteStatQuery( newQueryParameters );
            return true;
        }

        private bool TryGetSingleItemPrimaryKeyValues( FilterExpressionBase filterExpression, out IEnumerable<object> values )
        {
            // First, check that the filter expression contains all of the primary key members, and only those.
            values = Enumerable.Empty<object>();

            var pkInfo = this.PrimaryKeyInfo.ToArray();
            if( pkInfo.Length == 0 )
                return false;

            // A single key needs a bare Equals expression on that member. A key with several
            // members needs an AND with exactly one Equals per member, and no duplicates or
            // foreign members.
            if( pkInfo.Length == 1 )
            {
                var sd = pkInfo.Single();
                var fe = filterExpression as FilterExpression;
                if( ( fe == null ) || ( fe.FilterOperator != FilterOperator.Equals ) || ( fe.MemberName != sd.PropertyName ) )
                    return false;

                values = new object[] { fe.Value };
            }
            else
            {
                // When more than one primary key exists, verify that there is only one 'Equals' filter expression for each
                // primary key. Mostly this is to consume predicates such as 'pk > 5' (that is neither true for a 'before'
                // indexing strategy nor a 'equal or after' one). For each primary key, retain the
                // expected value.
                // Note: we use the PreProcessor because of the following case: UserType has pk={ID, DualId}, and
                // the filter request is:
                //  * If(ID = 2 && DualId = Key.DualId, ID = 1 || DualId < Key.DualId, true)
                // While this may be an UnknownFilterExpression, it results with an OR where there should only be an AND.
                var expressionPreProcessor = new FilterExpressionPreProcessor( filterExpression, this );
                var preProcessorResult = expressionPreProcessor.GetResult();
                // Only a preprocessed expression that selects a proper subset of the data is
                // accepted.
                if( preProcessorResult.Target != PreProcessResult.TargetSome )
                    return false;

                var andFilterExpression = preProcessorResult.Expression as AndFilterExpression;
                if( ( andFilterExpression == null ) || ( andFilterExpression.ChildExpressions.Count != pkInfo.Length ) )
                    return false;

                var primaryKeyValues = new Dictionary<string, object>( pkInfo.Length );
                foreach( var expression in andFilterExpression.ChildExpressions )
                {
                    // If there are two primary keys with the same name, this would fail too..
                    var fe = expression as FilterExpression;
                    if( ( fe == null ) || ( fe.FilterOperator != FilterOperator.Equals ) || ( primaryKeyValues.ContainsKey( fe.MemberName ) )
                        || ( !pkInfo.Select( sd => sd.PropertyName ).Contains( fe.MemberName ) ) )
                    {
                        return false;
                    }
                    primaryKeyValues.Add( fe.MemberName, fe.Value );
                }

                // Values are returned in primary key order, regardless of the order in which the
                // AND lists them.
                values = pkInfo.Select( pk => primaryKeyValues[pk.PropertyName] ).ToArray();
            }

            return true;
        }

        private bool TryGetItem( object userObject, out RawDataItem dataItem )
        {
            dataItem = null;
            // A null user object passes this check, and it is compared by reference against each
            // item's Data. An object of an unrelated type is never searched.
            if( ( userObject == null ) || ( ElementType.IsAssignableFrom( userObject.GetType() ) ) )
            {
                // We're not using the _indexes member var because it is only representative of the last logical
                // index. If no sorted query was generated against the same filter, or if the filters were too many,
                // the index could not be found but still exist, and not be the right, most-complete (even without
                // any sorting rule) index.
                lock( m_collection.SyncRoot )
                {
                    // Reference equality is used here, so an equal but distinct object is not
                    // found.
                    dataItem = m_collection.FirstOrDefault( item => item.Data == userObject );
                }
            }

            return dataItem != null;
        }

        private void ClearIndexes()
        {
            m_indexes.Clear();
        }

        private void AddDataItems( IEnumerable<RawDataItem> dataItems )
        {
            Action<ListDataItemIndex, RawDataItem> manager = ( index, dataItem ) => index.Add( dataItem );
            ManageDataItems( dataItems, manager );
        }

        private void RemoveDataItems( IEnumerable<RawDataItem> dataItems )
        {
            Action<ListDataItemIndex, RawDataItem> manager = ( index, dataItem ) => index.Remove( dataItem );
            ManageDataItems( dataItems, manager );
        }

        private void ManageDataItems( IEnumerable<RawDataItem> dataItems, Action<ListDataItemIndex, RawDataItem> action )
        {
            if( dataItems == null || action == null )
                return;

            // Every cached index receives the same change, which keeps all of them consistent with
            // the collection.
            foreach( var index in m_indexes )
            {
                // Always invalidate all the stat results in all the indexes.
                index.ClearStatResults();
                foreach( var item in dataItems )
                {
                    action( index, item );
                }
            }
        }

        private void OnItemsAdded( IEnumerable<RawDataItem> dataItems )
        {
            lock( m_syncRoot )
            {
                AddDataItems( dataItems );
            }

            // Always trigger the event outside of the lock to ensure that this static doesn't
            // block the queries while they're trying to access the data source
            var args = new DataSourceChangedEventArgs( DataSourceChangedAction.Add, dataItems.Cast<object>(), null );
            OnDataSourceChanged( args );
        }

        private void OnItemsRemoved( IEnumerable<RawDataItem> dataItems )
        {
            lock( m_syncRoot )
            {
                RemoveDataItems( dataItems );
            }

            // Always trigger the event outside of the lock to ensure that this static doesn't
            // block the queries while they're trying to access the data source
            var args = new DataSourceChangedEventArgs( DataSourceChangedAction.Remove, null, dataItems.Cast<object>() );

            OnDataSourceChanged( args );
        }

        private void OnItemsReplaced( IEnumerable<RawDataItem> newDataItems, IEnumerable<RawDataItem> oldDataItems )
        {
            lock( m_syncRoot )
            {
                // Old items are removed before new ones are added, so an item that appears in both
                // lists ends up present.
                RemoveDataItems( oldDataItems );
                AddDataItems( newDataItems );
            }

            // Always trigger the event outside of the lock to ensure that this static doesn't
            // block the queries while they're trying to access the data source
            var args = new DataSourceChangedEventArgs( DataSourceChangedAction.Replace, newDataItems.Cast<object>(),
                oldDataItems.Cast<object>() );

            OnDataSourceChanged( args );
        }

        private void OnItemsReset()
        {
            lock( m_syncRoot )
            {
                // A reset drops every index. They are rebuilt lazily by the next query.
                ClearIndexes();
            }

            // Always trigger the event outside of the lock to ensure that this static doesn't
            // block the queries while they're trying to access the data source
            var args = new DataSourceChangedEventArgs( DataSourceChangedAction.Reset );

            OnDataSourceChanged( args );
        }

        private void OnItemsChanged( IEnumerable<ItemChangedDescription> itemsChanged )
        {
            if( itemsChanged == null || !itemsChanged.Any() )
                return;

            lock( m_syncRoot )
            {
                foreach( ItemChangedDescription itemChanged in itemsChanged )
                {
                    var dataItem = (RawDataItem) itemChanged.Item;
                    // A changed item is removed and then re-added in every index, so it moves to
                    // the position its new values require. Its cached stats are cleared along the
                    // way.
                    RawDataItem[] itemsToHandle = { dataItem };
                    // Let the fastest mechanism out there do the updates.
                    RemoveDataItems( itemsToHandle );
                    AddDataItems( itemsToHandle );
                }
            }

            // The item has changed. Always trigger the event outside of the lock to ensure that this
            // static doesn't block the queries while they're trying to access the data source
            var args = new DataSourceChangedEventArgs( itemsChanged );

            OnDataSourceChanged( args );
        }

        private void OnNotifyCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Add and Replace are passed through only when they carry items. Replace also requires
            // the new and old lists to have the same length. Any action not handled here, such as
            // Move, throws.
            if( e.Action == NotifyCollectionChangedAction.Add )
            {
                if( e.NewItems != null )
                    OnItemsAdded( e.NewItems.Cast<RawDataItem>() );
            }
            else if( e.Action == NotifyCollectionChangedAction.Remove )
            {
                if( e.OldItems.Count > 0 )
                    OnItemsRemoved( e.OldItems.Cast<RawDataItem>() );
            }
            else if( e.Action == NotifyCollectionChangedAction.Replace )
            {
                if( e.NewItems.Count > 0 && ( e.NewItems.Count == e.OldItems.Count ) )
                    OnItemsReplaced( e.NewItems.Cast<RawDataItem>(), e.OldItems.Cast<RawDataItem>() );
            }
            else if( e.Action == NotifyCollectionChangedAction.Reset )
            {
                OnItemsReset();
            }
            else
            {
                throw new InvalidOperationException( "The received collection-changed action is not supported." );
            }
        }

        private void OnNotifyItemChanged( object sender, ItemChangedEventArgs e )
        {
            OnItemsChanged( e.ItemsChanged );
        }


        private class DefaultComparer : IComparer
        {
            public int Compare( object x, object y )
            {
                var xComparable = (IComparable) x;
                var yComparable = (IComparable) y;

                // Both values are cast to IComparable, so a non-null value that does not implement
                // it throws InvalidCastException. A null value sorts before any non-null value.
                if( ( xComparable != null ) && ( yComparable != null ) )
                {
                    return xComparable.CompareTo( yComparable );
                }
                if( xComparable != null )
                {
                    // x es más grande que y, porque y vale null.
                    return 1;
                }
                if( yComparable != null )
                {
                    // x es más pequeño que y, porque x vale null.
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Wraps another comparer so that null handling is consistent for every sort member.
        /// </summary>
        private class NullComparer : IComparer
        {
            private readonly IComparer m_comparer;

            internal NullComparer( IComparer comparer )
            {
                if( comparer == null )
                    throw new ArgumentNullException( "comparer" );

                m_comparer = comparer;
            }

            #region IComparer Members

            /// <summary>
            /// Null is sorted before any non-null value, and two nulls are equal. The wrapped
            /// comparer only ever sees non-null pairs.
            /// </summary>
            public int Compare( object x, object y )
            {
                // When both values are not null, use the underlying comparer. Otherwise, null values
                // are sorted before not null values.
                if( x != null && y != null )
                    return m_comparer.Compare( x, y );

                if( x != null )
                {
                    // x es más grande que y, porque y vale null.
                    return 1;
                }
                if( y != null )
                {
                    // x es más pequeño que y, porque x vale null.
                    return -1;
                }

                return 0;
            }

            #endregion
        }
    }
}
