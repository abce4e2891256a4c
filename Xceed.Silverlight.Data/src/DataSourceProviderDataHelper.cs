/*
 * Lowest layer of the helper chain: it wraps source objects into RawDataItem through a
 * DataSourceProvider, reads member values from those items, and orders items and positions by the
 * context's complete sort order. Items are compared member by member along that order, and the
 * first non-zero result decides. A position is before-first, after-last, an item, or a
 * SortPosition holding values captured for a prefix of the sort order. The Compare overloads
 * reduce every mix of these to item or value comparisons.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace Xceed.Silverlight.Data
{
	internal sealed class DataSourceProviderDataHelper : IContextualDataHelper<object, RawDataItem>
	{
		internal DataSourceProviderDataHelper( DataSourceProvider dataSourceProvider )
		{
			if( dataSourceProvider == null )
				throw new ArgumentNullException( "dataSourceProvider" );

			m_dataSourceProvider = dataSourceProvider;
		}

		#region IContextualDataHelper Members

		/// <summary>
		/// Reads straight from the item; a null item throws instead of returning a value.
		/// </summary>
		public object GetMemberValue( DataSourceContext context, string propertyPath, RawDataItem item )
		{
			if( item == null )
				throw new ArgumentNullException( "item" );

			return item.GetDataMemberValue( propertyPath );
		}

		public bool TryGetMemberValue( DataSourceContext context, string propertyPath, RawDataItem item, out object value )
		{
			if( item == null )
				throw new ArgumentNullException( "item" );

			return item.TryGetDataMemberValue( propertyPath, out value );
		}

		public RawDataItem Convert( DataSourceContext context, object value )
		{
			return m_dataSourceProvider.WrapDataObject( value );
		}

		public object ConvertBack( DataSourceContext context, RawDataItem value )
		{
			return m_dataSourceProvider.UnwrapDataObject( value );
		}

		/// <summary>
		/// With no layer below, a deep conversion is the same as a single conversion.
		/// </summary>
		public RawDataItem DeepConvert( DataSourceContext context, object value )
		{
			return this.Convert( context, value );
		}

		public object DeepConvertBack( DataSourceContext context, RawDataItem value )
		{
			return this.ConvertBack( context, value );
		}

		/// <summary>
		/// The same reference compares equal without reading any values, and an empty sort order
		/// also gives 0. With an order of Name ascending then Age descending, two items with the
		/// same Name and Ages 30 and 40 give -(-1) = 1, so the older item sorts first.
		/// </summary>
		public int Compare( DataSourceContext context, RawDataItem firstItem, RawDataItem secondItem )
		{
			if( !object.ReferenceEquals( firstItem, secondItem ) )
			{
				foreach( var sortDesc in context.GetCurrentCompleteSortOrder() )
				{
					var propertyPath = sortDesc.PropertyName;
					var firstValue = this.GetMemberValue( context, propertyPath, firstItem );
					var secondValue = this.GetMemberValue( context, propertyPath, secondItem );
					var reverse = ( sortDesc.Direction == ListSortDirection.Descending );

					var result = Compare( firstValue, secondValue, reverse );
					if( result != 0 )
						return result;
				}
			}

			return 0;
		}

		/// <summary>
		/// An item sorts before the after-last position (-1) and after the before-first position
		/// (1). Item positions are checked first, and any position kind not handled here throws.
		/// </summary>
		public int Compare( DataSourceContext context, RawDataItem item, SourcePosition position )
		{
			ItemPosition itemPosition = position as ItemPosition;
			if( itemPosition != null )
				return this.Compare( context, item, ( RawDataItem )itemPosition.Item );

			SortPosition sortPosition = position as SortPosition;
			if( sortPosition != null )
				return this.Compare( context, item, sortPosition );

			if( position.IsAfterLast )
				return -1;

			if( position.IsBeforeFirst )
				return 1;

			throw new DataInternalException();
		}

		public int Compare( DataSourceContext context, SourcePosition position, RawDataItem item )
		{
			// Negating the result keeps the two argument orders consistent with each other.
			return -this.Compare( context, item, position );
		}

		/// <summary>
		/// The first position's boundary flags are checked before the second's. After that, item
		/// and sort positions are paired off; a sort position against an item reuses the item-first
		/// comparison, negated.
		/// </summary>
		public int Compare( DataSourceContext context, SourcePosition firstPosition, SourcePosition secondPosition )
		{
			if( object.ReferenceEquals( firstPosition, secondPosition ) )
				return 0;

			if( firstPosition.IsBeforeFirst )
				return -1;

			if( firstPosition.IsAfterLast )
				return 1;

			if( secondPosition.IsBeforeFirst )
				return 1;

			if( secondPosition.IsAfterLast )
				return -1;

			var firstItemPosition = firstPosition as ItemPosition;
			if( firstItemPosition != null )
			{
				var firstItem = ( RawDataItem )firstItemPosition.Item;

				var secondItemPosition = secondPosition as ItemPosition;
				if( secondItemPosition != null )
					return this.Compare( context, firstItem, ( RawDataItem )secondItemPosition.Item );

				var secondSortPosition = secondPosition as SortPosition;
				if( secondSortPosition != null )
					return this.Compare( context, firstItem, secondSortPosition );
			}

			var firstSortPosition = firstPosition as SortPosition;
			if( firstSortPosition != null )
			{
				var secondItemPosition = secondPosition as ItemPosition;
				if( secondItemPosition != null )
					return -this.Compare( context, ( RawDataItem )secondItemPosition.Item, firstSortPosition );

				var secondSortPosition = secondPosition as SortPosition;
				if( secondSortPosition != null )
					return this.Compare( context, firstSortPosition, secondSortPosition );
			}

			throw new DataInternalException();
		}


		/// <summary>
		/// Compares the item only against the values the position captured, but walks the whole
		/// current order so that the position's sorting reference can be checked element by
		/// element; any mismatch throws. On a tie the item goes after a Before position and before
		/// an After one, so an item never equals a sort position. For example, values ["Smith"]
		/// with Before against an item whose Name is "Smith" gives 1.
		/// </summary>
		private int Compare( DataSourceContext context, RawDataItem item, SortPosition position )
		{
			SortDescription[] sortDescriptions = context.GetCurrentCompleteSortOrder().ToArray();
			var referenceSortDescriptions = position.SortingReference;
			if( referenceSortDescriptions.Count > sortDescriptions.Length )
				throw new DataInternalException();

			var referenceValues = position.SortValues;

			var result = 0;
			for( int i = 0; i < sortDescriptions.Length; i++ )
			{
				var sortDesc = sortDescriptions[i];

				if( ( i < referenceSortDescriptions.Count ) && ( sortDesc != referenceSortDescriptions[i] ) )
					throw new DataInternalException();

				if( result == 0 && ( i < referenceValues.Count ) )
				{
					var reverse = sortDesc.Direction == ListSortDirection.Descending;
					var thisValue = this.GetMemberValue( context, sortDesc.PropertyName, item );

					result = Compare( thisValue, referenceValues[i], reverse );
				}
			}

			if( result == 0 )
				result = ( position.StartPosition == StartPosition.Before ) ? 1 : -1;

			return result;
		}

		/// <summary>
		/// Compares the captured values over their common length. On a tie, the position with fewer
		/// values covers a wider range: a shorter Before position comes before a longer one, and a
		/// shorter After position comes after it. With equal lengths, Before comes before After,
		/// and matching start positions compare equal.
		/// </summary>
		private int Compare( DataSourceContext context, SortPosition firstPosition, SortPosition secondPosition )
		{
			if( object.ReferenceEquals( firstPosition, secondPosition ) )
				return 0;

			SortDescription[] sortDescriptions = context.GetCurrentCompleteSortOrder().ToArray();
			var firstReferenceSortDescriptions = firstPosition.SortingReference;
			var secondReferenceSortDescriptions = secondPosition.SortingReference;
			if( ( firstReferenceSortDescriptions.Count > sortDescriptions.Length ) || ( secondReferenceSortDescriptions.Count > sortDescriptions.Length ) )
				throw new DataInternalException();

			var referenceFirstValues = firstPosition.SortValues;
			var referenceSecondValues = secondPosition.SortValues;
			var count = Math.Min( referenceFirstValues.Count, referenceSecondValues.Count );

			var result = 0;
			for( int i = 0; i < sortDescriptions.Length; i++ )
			{
				var sortDesc = sortDescriptions[i];

				if( ( i < firstReferenceSortDescriptions.Count ) && ( sortDesc != firstReferenceSortDescriptions[i] ) || ( ( i < secondReferenceSortDescriptions.Count ) && ( sortDesc != secondReferenceSortDescriptions[i] ) ) )
					throw new DataInternalException();

				if( result == 0 && i < count )
				{
					var reverse = sortDesc.Direction == ListSortDirection.Descending;
					result = Compare( referenceFirstValues[i], referenceSecondValues[i], reverse );
				}
			}

			if( result == 0 )
			{
				if( referenceFirstValues.Count < referenceSecondValues.Count )
					result = ( firstPosition.StartPosition == StartPosition.Before ) ? -1 : 1;
				else if( referenceSecondValues.Count < referenceFirstValues.Count )
					result = ( secondPosition.StartPosition == StartPosition.Before ) ? 1 : -1;
				else if( firstPosition.StartPosition != secondPosition.StartPosition )
					result = ( firstPosition.StartPosition == StartPosition.Before ) ? -1 : 1;
			}

			return result;
		}

		/// <summary>
		/// The direction is found by property name in the current order. A name that is not in the
		/// order compares ascending, and SingleOrDefault throws if the name appears more than once.
		/// </summary>
		public int Compare( DataSourceContext context, string propertyPath, object firstValue, object secondValue )
		{
			if( object.ReferenceEquals( firstValue, secondValue ) )
				return 0;

			var reverse = context.GetCurrentCompleteSortOrder()
				.Where( sd => sd.PropertyName == propertyPath )
				.Select( sd => ( sd.Direction == ListSortDirection.Descending ) )
				.SingleOrDefault();

			return Compare( firstValue, secondValue, reverse );
		}

		/// <summary>
		/// Null sorts before any non-null value, and after reversal it sorts last. Non-null values
		/// must implement IComparable or the cast throws. Reversal negates the result: 3 against 5
		/// gives -1 ascending and 1 descending.
		/// </summary>
		static int Compare( object firstValue, object secondValue, bool reverse )
		{
			if( object.ReferenceEquals( firstValue, secondValue ) )
				return 0;

			var result = ( firstValue == null ) ? -1 : ( ( secondValue == null ) ? 1 : ( ( IComparable )firstValue ).CompareTo( secondValue ) );

			return ( reverse ) ? -result : result;
		}

		/// <summary>
		/// Invalidation is left to the provider that wrapped the item.
		/// </summary>
		public void Invalidate( DataSourceContext context, RawDataItem item )
		{
			m_dataSourceProvider.InvalidateDataItem( item );
		}

		#endregion

		readonly DataSourceProvider m_dataSourceProvider;
	}
}
