/*
 * Groups a set of selection ranges locally. The first GetNext walks each inclusive range through a
 * source enumerator and collects the selected data paths. It unwraps their raw user objects and
 * wraps them in a ListDataSourceProvider. A GroupDataRangeEnumerator built over that in-memory
 * source, with the stored group and sort descriptions, then serves this and every later GetNext.
 * The GetAllRangeCallId stamp lets EndGetNextCore tell the collecting call from later forwarded
 * ones. After Dispose, EndGetNextCore returns an empty failed result.
 */
using System;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;

namespace Xceed.Silverlight.Data
{
	internal class LocalGroupDataRangeEnumerator : DataRangeEnumeratorBase
	{
		/// <summary>
		/// Stamped on the AsyncResult created by GetAllRange, so EndGetNextCore can recognise the
		/// collecting pass.
		/// </summary>
		private static readonly Guid GetAllRangeCallId = DataUtils.CreateCallId();

		private IDataRangeEnumerator m_sourceEnumerator;
		/// <summary>
		/// Null until the collecting pass finishes; BeginGetNextCore uses this to choose between
		/// collecting and forwarding.
		/// </summary>
		private IDataRangeEnumerator m_groupedEnumerator;
		private IEnumerable<GroupDescription> m_groupDescriptions;
		private IEnumerable<SortDescription> m_sortDescriptions;
		private IEnumerable<SortDescription> m_primaryKeys;
		private Type m_userObjectType;
		private Func<DataSourceProvider, GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> m_enumeratorCreator;
		private bool m_disposed;
		private bool m_hasMore = true;
		/// <summary>
		/// Ordered copy of the ranges; GetAllRange walks it by index, enumerating inclusive ranges
		/// and using exclusive ones to subtract paths already collected.
		/// </summary>
		private List<DataRange> m_dataRanges;
		private Func<GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> m_dataSourceEnumeratorCreator;
		private Dispatcher m_dispatcher;

		internal LocalGroupDataRangeEnumerator( IEnumerable<DataRange> ranges, IEnumerable<GroupDescription> groupDescriptions,
			IEnumerable<SortDescription> sortDescriptions, IEnumerable<SortDescription> primaryKeys, Type userObjectType,
			Func<GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> dataSourceEnumeratorCreator,
			Func<DataSourceProvider, GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> intermediateEnumeratorCreator, Dispatcher dispatcher )
		{
			if( dataSourceEnumeratorCreator == null )
				throw new System.ArgumentNullException( "dataSourceEnumeratorCreator" );
			if( intermediateEnumeratorCreator == null )
				throw new System.ArgumentNullException( "intermediateEnumeratorCreator" );

			m_groupDescriptions = groupDescriptions;
			m_sortDescriptions = sortDescriptions;
			m_primaryKeys = primaryKeys;
			m_userObjectType = userObjectType;
			m_enumeratorCreator = intermediateEnumeratorCreator;
			// Covers all ranges at first; GetAllRange replaces it with one-range enumerators when
			// at least one inclusive range exists.
			m_sourceEnumerator = new DataRangeEnumerator( ranges, dataSourceEnumeratorCreator );

			m_dataRanges = ranges.ToList();
			m_dataSourceEnumeratorCreator = dataSourceEnumeratorCreator;
			m_dispatcher = dispatcher;
		}

		protected override bool HasMore
		{
			get
			{
				// Turns false after Dispose, or once a forwarded GetNext reports failure.
				return !m_disposed && m_hasMore;
			}
		}

		public override void Reset()
		{
			// The grouped enumerator is rewound but kept, so after Reset, GetNext keeps forwarding
			// to it and the ranges are not collected again.
			this.CheckState();

			m_hasMore = true;

			if( m_groupedEnumerator != null )
			{
				m_groupedEnumerator.Reset();
			}

			if( m_sourceEnumerator != null )
			{
				m_sourceEnumerator.Reset();
			}
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			if( m_sourceEnumerator != null )
			{
				m_sourceEnumerator.Dispose();
				m_sourceEnumerator = null;
			}

			if( m_groupedEnumerator != null )
			{
				m_groupedEnumerator.Dispose();
				m_groupedEnumerator = null;
			}

			m_enumeratorCreator = null;
			m_groupDescriptions = null;
			m_sortDescriptions = null;
			m_primaryKeys = null;
			m_dispatcher = null;
			m_hasMore = false;
			// Set last; the GetAllRange continuation checks this flag and stops chaining once
			// disposal has happened.
			m_disposed = true;
		}

		protected override IAsyncResult BeginGetNextCore( AsyncCallback callback, object state )
		{
			// With no grouped enumerator yet, the call collects every selected item first; later
			// calls go straight to the grouped enumerator.
			if( m_groupedEnumerator != null )
				return m_groupedEnumerator.BeginGetNext( callback, state );
			else
				return GetAllRange( callback, state );
		}

		protected override GetNextResult EndGetNextCore( IAsyncResult asyncResult )
		{
			if( m_disposed )
				return new GetNextResult();
			
			GetNextResult result;
			// A result from GetAllRange carries the collected user objects, which become the
			// in-memory source for the new grouped enumerator.
			if( asyncResult.UseCallId( GetAllRangeCallId ) )
			{
				IEnumerable userObject = asyncResult.GetCallResult<IEnumerable>();
				DataSourceProvider dataSource = new ListDataSourceProvider( userObject );
				dataSource.Init( m_dispatcher );
				m_groupedEnumerator = this.CreateGroupedDataRangeEnumerator( dataSource );
				// The new enumerator is rewound and its first item requested and ended at once, so
				// this call returns that first grouped item.
				m_groupedEnumerator.Reset();
				IAsyncResult iar = m_groupedEnumerator.BeginGetNext( null, null );
				result = m_groupedEnumerator.EndGetNext( iar );
			}
			else
			{
				result = m_groupedEnumerator.EndGetNext( asyncResult );

				// A null answer is treated as an empty failed result, which also sets m_hasMore to
				// false.
				if( result == null )
					result = new GetNextResult();

				m_hasMore = result.Success;
			}
			return result;
		}

		private IAsyncResult GetAllRange( AsyncCallback callback, object state )
		{
			AsyncResult result = new AsyncResult( GetAllRangeCallId, callback, state );
			List<DataPath> dataPaths = new List<DataPath>();

			int currentRange = 0;

			// Leading exclusive ranges are skipped, since nothing has been collected yet for them
			// to remove.
			while( currentRange < m_dataRanges.Count && ( !m_dataRanges[currentRange].IsSelectionRangeInclusive ) )
			{
				currentRange++;
			}

			//everything is unselected
			if( currentRange >= m_dataRanges.Count )
			{
				//just return en enumerator on empty enumerable
				IEnumerable list = GetUserObjects( dataPaths );
				list = GetTypedUserObjects( list );
				// With no inclusive range, an empty typed sequence is completed synchronously.
				result.StartSync( list );
			}
			else
			{
				// Only the current inclusive range is enumerated at a time.
				m_sourceEnumerator = new DataRangeEnumerator( new DataRange[] { m_dataRanges[currentRange] }, m_dataSourceEnumeratorCreator );

				//Use DependentCall to return only if all data was retrieved
				Func<AsyncCallback, object, IAsyncResult> beginGetNextItem = null;
				Func<AsyncResult, IAsyncResult, DependentCallResult> endGetNextItem = null;
				beginGetNextItem = ( cb, st ) => m_sourceEnumerator.BeginGetNext( cb, st );
				// Continuation for each fetched item. A success adds the item if it is in an
				// inclusive range and not already collected, so overlapping ranges give no
				// duplicates. It then chains another fetch. A failure means the current range is
				// exhausted.
				endGetNextItem = ( par, iar ) =>
				{
					//when disposed don't do anything
					if( m_disposed )
						return new DependentCallResult( null );

					GetNextResult nextResult = m_sourceEnumerator.EndGetNext( iar );
					if( nextResult.Success )
					{

						if( ( nextResult.IsInInclusiveRange ) && ( !dataPaths.Contains( nextResult.Item ) ) )
							dataPaths.Add( nextResult.Item );

						//do it again
						return new DependentCallResult( null, beginGetNextItem, endGetNextItem );
					}
					else
					{
						currentRange++;
						//everything has been retrieved
						if( currentRange == m_dataRanges.Count )
						{
							IEnumerable list = GetUserObjects( dataPaths );
							list = GetTypedUserObjects( list );
							m_sourceEnumerator.Dispose();
							m_sourceEnumerator = null;
							return new DependentCallResult( list );
						}

						// Exclusive ranges that follow remove their paths from what was collected.
						// For example, with [inclusive A, exclusive B, inclusive C], A's paths are
						// collected, B strips any of them it contains, then C is enumerated and
						// added.
						while( !m_dataRanges[currentRange].IsSelectionRangeInclusive )
						{
							RemoveUnSelectedDataPaths( m_dataRanges[currentRange], dataPaths );
							currentRange++;

							//no selected range remains
							if( currentRange >= m_dataRanges.Count )
							{
								IEnumerable list = GetUserObjects( dataPaths );
								list = GetTypedUserObjects( list );
								m_sourceEnumerator.Dispose();
								m_sourceEnumerator = null;
								return new DependentCallResult( list );
							}
						}

						//Prepare next enumerator
						m_sourceEnumerator.Dispose();
						// The finished enumerator is disposed before being replaced by one over
						// the next inclusive range.
						m_sourceEnumerator = new DataRangeEnumerator( new DataRange[] { m_dataRanges[currentRange] }, m_dataSourceEnumeratorCreator );
						return new DependentCallResult( null, beginGetNextItem, endGetNextItem );
					}
				};

				// The chain runs while the continuation returns another begin/end pair; the result
				// that carries the list ends it.
				result.Start( beginGetNextItem, endGetNextItem );
			}

			return result;
		}

		private void RemoveUnSelectedDataPaths( DataRange currentDataRange, List<DataPath> dataPaths )
		{
			// Matches are gathered first and removed afterwards, because removing from a List<T>
			// while a foreach runs over it throws InvalidOperationException.
			List<DataPath> itemsToRemove = new List<DataPath>();
			foreach( DataPath path in dataPaths )
			{
				if( ( currentDataRange != null ) && ( currentDataRange.Contains( path ) ) )
					itemsToRemove.Add( path );
			}

			foreach( DataPath path in itemsToRemove )
			{
				dataPaths.Remove( path );
			}
		}

		private IDataRangeEnumerator CreateGroupedDataRangeEnumerator( DataSourceProvider dataSource )
		{
			// Binds the in-memory source to the intermediate creator, so the grouped enumerator
			// can build children from the handlers alone.
			Func<GroupHandler, SortingHandler, FilteringHandler, IAsyncEnumerator<DataPath>> wrapper =
				delegate( GroupHandler groupHandler, SortingHandler sortHandler, FilteringHandler filterHandler )
				{
					return m_enumeratorCreator( dataSource, groupHandler, sortHandler, filterHandler );
				};

			DataRangeContext context = new DataRangeContext( dataSource.ElementType, dataSource.PrimaryKeyInfo, null, null );
			// A single selected range covering the whole in-memory source, so grouping sees every
			// collected object.
			DataRange range = DataRange.All( true, context );
			return new GroupDataRangeEnumerator( new DataRange[] { range },
				m_groupDescriptions, m_sortDescriptions,
				dataSource.PrimaryKeyInfo, dataSource.ElementType, dataSource.GetElementMemberType, wrapper );
		}

		private IEnumerable GetTypedUserObjects( IEnumerable userObjects )
		{
			if( m_userObjectType != typeof( object ) )
			{
				// When the target type is not object, Enumerable.Cast<T> is invoked by reflection
				// to give a typed sequence; the checks pick its generic one-parameter overload.
				// Cast is deferred, so a wrong element type throws only when enumerated.
				MethodInfo method = typeof( Enumerable ).GetMethod( "Cast" );

				if( ( method != null ) && ( method.IsGenericMethod ) && ( method.GetGenericArguments().Length == 1 ) && method.GetParameters().Length == 1 )
				{
					method = method.MakeGenericMethod( new Type[] { m_userObjectType } );
					userObjects = (IEnumerable)method.Invoke( null, new object[] { userObjects } );
				}
			}

			return userObjects;
		}

		private static IEnumerable GetUserObjects( IEnumerable<DataPath> dataPaths )
		{
			// Deferred iterator: dataPaths is read on enumeration, and paths whose last child is
			// not a RawDataItem are skipped.
			foreach( DataPath dataPath in dataPaths )
			{
				RawDataItem rawDataItem = dataPath.LastChild as RawDataItem;
				if( rawDataItem != null )
				{
					yield return rawDataItem.Data;
				}
			}
		}
	}
}
