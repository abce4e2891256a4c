/*
 * Describes a selection over sorted, filtered data as a start bound and an end bound, each given
 * as an item, a DataPath or a set of key values per sort property, or left empty for an open end,
 * together with an optional filter predicate and filter expression. A range is built in a loose
 * form, then Freeze binds it to a DataRangeContext and a data helper: it takes the context's sort
 * and filters, turns target items into paths (and back), and fills each bound with the item's
 * values for every sort property, after which edits throw. Contains then tests a DataPath against
 * the lower bound, the upper bound and the filters, with lower and upper chosen by comparing the
 * two bounds. The nested dictionaries hold bound key values, raise events around each edit and
 * reject edits once the owner is frozen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
	/// <summary>
	/// Equality is by value (see Equals), so two ranges built alike compare equal.
	/// </summary>
	public class SelectionRange
	{
		#region Constructors

		/// <summary>
		/// Both bounds point at the same item, so the range targets only that item; IsSingleItem
		/// stays true only while both targets remain equal, and clearing either dictionary resets
		/// the flag.
		/// </summary>
		public SelectionRange( object item )
			: this()
		{
			if( item == null )
				throw new ArgumentNullException( "item" );

			StartRangeInfos.SetTargetItem( item );
			EndRangeInfos.SetTargetItem( item );

			m_isSingleItem = true;
		}

		/// <summary>
		/// At least one filter form is required; with no sort descriptions and both dictionaries
		/// empty, the range is open at both ends. Clears UseDefaultDataRangeContext, which the All
		/// range and the single-item ranges leave true.
		/// </summary>
		public SelectionRange( FilterExpressionBase filterExpression, Predicate<object> filter )
			: this()
		{
			if( filterExpression == null && filter == null )
				throw new InvalidOperationException( "An attempt was made to create a selection range while both the filterExpression and filter parameters are null." );

			m_filterExpression = filterExpression;
			m_filter = filter;
			m_useDefaultDataRangeContext = false;
		}

		/// <summary>
		/// Unlike the constructor above, both filters may be null here; only the sort descriptions
		/// are required. Their order matters, since bound comparisons walk them first to last.
		/// </summary>
		public SelectionRange( IEnumerable<SortDescription> sortDescriptons, FilterExpressionBase filterExpression, Predicate<object> filter )
			: this()
		{
			if( sortDescriptons == null )
				throw new ArgumentNullException( "sortDescriptons" );

			// Copies into the backing list, so later changes to the caller's sequence do not reach
			// this range.
			m_sortDescriptions.AddRange( sortDescriptons );

			m_filterExpression = filterExpression;
			m_filter = filter;
			m_useDefaultDataRangeContext = false;
		}

		#endregion Constructors

		#region Public

		/// <summary>
		/// Each read returns a new instance with empty bounds, open at both ends and with no
		/// filter; because Equals compares by value, all instances returned here are equal to each
		/// other.
		/// </summary>
		public static SelectionRange All
		{
			get
			{
				return new SelectionRange();
			}
		}

		/// <summary>
		/// Read-only view over m_sortDescriptions, assigned once in the internal constructor;
		/// Freeze replaces the list contents and the view shows the change.
		/// </summary>
		public IList<SortDescription> SortDescriptions
		{
			get;
			private set;
		}

		/// <summary>
		/// Can be set only before Freeze.
		/// </summary>
		public SelectionType SelectionType
		{
			get
			{
				return m_selectionType;
			}
			set
			{
				this.CheckFrozen();

				m_selectionType = value;
			}
		}

		public FilterExpressionBase FilterExpression
		{
			get
			{
				return m_filterExpression;
			}
		}

		public Predicate<object> Filter
		{
			get
			{
				return m_filter;
			}
		}

		public StartRangeDictionary StartRangeInfos
		{
			get
			{
				return m_startRange;
			}
		}

		public EndRangeDictionary EndRangeInfos
		{
			get
			{
				return m_endRange;
			}
		}

		/// <summary>
		/// Always false, whatever the bounds hold.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return false;
			}
		}

		#endregion Public

		#region Internal

		/// <summary>
		/// Every other constructor chains here, so both dictionaries and the SortDescriptions view
		/// exist before any bound is set.
		/// </summary>
		internal SelectionRange()
		{
			m_startRange = new StartRangeDictionary( this );
			m_endRange = new EndRangeDictionary( this );

			this.SortDescriptions = new ReadOnlyCollection<SortDescription>( m_sortDescriptions );
		}

		/// <summary>
		/// Same as the item constructor but targets a DataPath; Freeze later resolves the matching
		/// item through the data helper.
		/// </summary>
		internal SelectionRange( DataPath item )
			: this()
		{
			if( item == null )
				throw new ArgumentNullException( "item" );

			StartRangeInfos.SetTargetPath( item );
			EndRangeInfos.SetTargetPath( item );

			m_isSingleItem = true;
		}

		/// <summary>
		/// Copies criteria, selection type and targets, but not the frozen state, the data context
		/// or the cached bound relations, so the copy can be edited and frozen on its own.
		/// </summary>
		internal SelectionRange( SelectionRange selectionRange )
			: this()
		{
			if( selectionRange == null )
				throw new ArgumentNullException( "selectionRange" );

			m_sortDescriptions.AddRange( selectionRange.SortDescriptions );
			m_filterExpression = selectionRange.FilterExpression;
			m_filter = selectionRange.Filter;
			m_useDefaultDataRangeContext = selectionRange.UseDefaultDataRangeContext;

			m_selectionType = selectionRange.SelectionType;
			m_isSingleItem = selectionRange.m_isSingleItem;

			// An open start stays open in the copy. Key values are copied only when the source
			// bound has no target; when a target exists, Freeze refills the values from it.
			if( !selectionRange.SelectFromStart )
			{
				var startRange = selectionRange.StartRangeInfos;
				StartRangeInfos.SetTargetPath( startRange.TargetPath );
				StartRangeInfos.SetTargetItem( startRange.TargetItem );

				if( ( startRange.TargetPath == null ) && ( startRange.TargetItem == null ) )
				{
					foreach( var info in startRange )
					{
						StartRangeInfos.Add( info );
					}
				}
			}

			// Same rule for the end bound.
			if( !selectionRange.SelectToEnd )
			{
				var endRange = selectionRange.EndRangeInfos;
				this.EndRangeInfos.SetTargetPath( endRange.TargetPath );
				this.EndRangeInfos.SetTargetItem( endRange.TargetItem );

				if( ( endRange.TargetPath == null ) && ( endRange.TargetItem == null ) )
				{
					foreach( var info in endRange )
					{
						EndRangeInfos.Add( info );
					}
				}
			}
		}

		/// <summary>
		/// Requires the flag set by a single-item constructor and both bounds still pointing at the
		/// same item and path; for example, after EndRangeInfos.ToItem(other) the targets differ,
		/// and Clear has also dropped the flag.
		/// </summary>
		internal bool IsSingleItem
		{
			get
			{
				return m_isSingleItem
					&& ( StartRangeInfos.TargetItem == EndRangeInfos.TargetItem ) && ( StartRangeInfos.TargetPath == EndRangeInfos.TargetPath );
			}
		}

		internal bool UseDefaultDataRangeContext
		{
			get
			{
				return m_useDefaultDataRangeContext;
			}
		}

		internal bool SelectFromStart
		{
			get
			{
				return m_startRange.SelectFromStart;
			}
		}

		internal bool SelectToEnd
		{
			get
			{
				return m_endRange.SelectToEnd;
			}
		}

		internal DataRangeContext DataRangeContext
		{
			get
			{
				return m_dataRangeContext;
			}
		}

		#endregion // Internal properties

		#region Private properties

		/// <summary>
		/// Computed on first read and cached in m_isStartRangeBeforeEndRange, so the cached answer
		/// reflects the key values present at that first read.
		/// </summary>
		private bool IsStartRangeBeforeEndRange
		{
			get
			{
				if( m_isStartRangeBeforeEndRange == null )
				{
					if( this.StartRangeInfos.SelectFromStart || this.EndRangeInfos.SelectToEnd || IsSingleItem )
					{
						// If either range selects every items from its respective start or end, or if both ranges point to the same item,
						// then the start range is always before the end range.
						m_isStartRangeBeforeEndRange = true;
					}
					else
					{
						// Determines whether the start range is before the end range.
						// If it isn't, then it means that the selection range is using both ends reversed, and the start and end
						// ranges values must reversed.
						m_isStartRangeBeforeEndRange = ( DataRange.CompareHelper( StartRangeInfos, StartRangeInfos.IsInclusive, EndRangeInfos, EndRangeInfos.IsInclusive, this.SortDescriptions ) <= 0 );
					}
				}

				return m_isStartRangeBeforeEndRange.Value;
			}
		}

		/// <summary>
		/// Both relation flags are filled together by SetBoundsRelation on the first read of
		/// either, then kept.
		/// </summary>
		private bool IsLowerBoundChildOfUpperBound
		{
			get
			{
				if( m_isLowerBoundChildOfUpperBound == null )
					this.SetBoundsRelation();

				return m_isLowerBoundChildOfUpperBound.Value;
			}
		}

		private bool IsUpperBoundChildOfLowerBound
		{
			get
			{
				if( m_isUpperBoundChildOfLowerBound == null )
					this.SetBoundsRelation();

				return m_isUpperBoundChildOfLowerBound.Value;
			}
		}

		private bool IsFrozen
		{
			get
			{
				return m_frozen;
			}
		}

		#endregion Private properties

		#region Public methods

		/// <summary>
		/// Delegates to the typed overload; a non-SelectionRange argument becomes null and yields
		/// false.
		/// </summary>
		public override bool Equals( object obj )
		{
			return this.Equals( obj as SelectionRange );
		}

		public bool Equals( SelectionRange obj )
		{
			if( obj == null )
				return false;

			if( ReferenceEquals( obj, this ) )
				return true;

			// Targets are compared with the != operator and key values entry by entry through the
			// private static Equals; any difference in type, filters, open ends, inclusiveness,
			// targets or key values makes the ranges unequal.
			if( ( this.SelectionType != obj.SelectionType )
				 || !object.Equals( this.Filter, obj.Filter )
				 || !object.Equals( this.FilterExpression, obj.FilterExpression )
				 || ( this.SelectFromStart != obj.SelectFromStart )
				 || ( this.SelectToEnd != obj.SelectToEnd )
				 || ( this.StartRangeInfos.IsInclusive != obj.StartRangeInfos.IsInclusive )
				 || ( this.EndRangeInfos.IsInclusive != obj.EndRangeInfos.IsInclusive )
				 || ( this.StartRangeInfos.TargetPath != obj.StartRangeInfos.TargetPath )
				 || ( this.EndRangeInfos.TargetPath != obj.EndRangeInfos.TargetPath )
				 || ( this.StartRangeInfos.TargetItem != obj.StartRangeInfos.TargetItem )
				 || ( this.EndRangeInfos.TargetItem != obj.EndRangeInfos.TargetItem )
				 || !Equals( this.StartRangeInfos, obj.StartRangeInfos )
				 || !Equals( this.EndRangeInfos, obj.EndRangeInfos ) )
				return false;

			// When both ends are open, the bound checks in Contains return true without reading
			// the sort descriptions, and for a single item they are likewise not compared here.
			if( ( ( this.SelectFromStart && this.SelectToEnd ) || this.IsSingleItem ) )
				return true;

			// SequenceEqual compares in order, so the same descriptions in a different order make
			// the ranges unequal.
			return this.SortDescriptions.SequenceEqual( obj.SortDescriptions );
		}

		/// <summary>
		/// Missing or null key values in either bound are left out of the hash. XOR
		/// ignores order, and equal start and end values cancel each other out. With no sort
		/// descriptions the hash is always 17.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = 17;

			object value;

			foreach( var sortDescription in this.SortDescriptions )
			{
				hashCode ^= sortDescription.GetHashCode();

				if( StartRangeInfos.TryGetValue( sortDescription.PropertyName, out value ) && ( value != null ) )
					hashCode ^= value.GetHashCode();

				if( EndRangeInfos.TryGetValue( sortDescription.PropertyName, out value ) && ( value != null ) )
					hashCode ^= value.GetHashCode();
			}

			return hashCode;
		}

		#endregion Public methods

		#region Internal methods

		/// <summary>
		/// A second call throws through CheckFrozen. The context's filters and sort descriptions
		/// replace those given at construction, then both bounds are resolved and filled; m_frozen
		/// is set last because filling writes to the dictionaries, which reject writes once frozen.
		/// </summary>
		internal void Freeze( DataRangeContext context, IDataSourceWrapperHelper dataHelper, bool isDataSourcePrimaryKeyVolatile )
		{
			if( context == null )
				throw new ArgumentNullException( "context" );

			if( dataHelper == null )
				throw new ArgumentNullException( "dataHelper" );

			this.CheckFrozen();

			m_dataRangeContext = context;
			m_dataHelper = dataHelper;

			m_filter = m_dataRangeContext.Filter;
			m_filterExpression = m_dataRangeContext.FilterExpression;

			// Clearing first drops any sort descriptions from a constructor, so the bound values
			// are built for the context's sort order only.
			m_sortDescriptions.Clear();
			m_sortDescriptions.AddRange( m_dataRangeContext.SortDescriptions );

			FillKeyValuesFromItems( dataHelper, isDataSourcePrimaryKeyVolatile );

			m_frozen = true;
		}

		/// <summary>
		/// Relies on m_dataHelper, which only Freeze sets, so Freeze must run first. A null path is
		/// never contained. The bound checks run before the filter, and &amp;&amp; stops at the
		/// first failure.
		/// </summary>
		internal bool Contains( DataPath dataPath )
		{
			if( dataPath == null )
				return false;

			return this.IsAfterLowerBound( dataPath )
				&& this.IsBeforeUpperBound( dataPath )
				&& !this.IsFilteredOut( dataPath );
		}

		/// <summary>
		/// Runs GetBounds and keeps only the lower side; whether that is the start or the end
		/// dictionary depends on IsStartRangeBeforeEndRange.
		/// </summary>
		internal IDictionary<string, object> GetLowerBound( out bool isInclusive )
		{
			bool m1;
			IDictionary<string, object> value;
			IDictionary<string, object> ret;
			bool m2;

			this.GetBounds( out value, out m1, out ret, out m2 );
			isInclusive = m1;

			return value;
		}

		/// <summary>
		/// Same as GetLowerBound, keeping the upper side.
		/// </summary>
		internal IDictionary<string, object> GetUpperBound( out bool isInclusive )
		{
			bool m1;
			IDictionary<string, object> lowerBound;
			IDictionary<string, object> value;
			bool m2;

			this.GetBounds( out lowerBound, out m1, out value, out m2 );
			isInclusive = m2;

			return value;
		}

		#endregion Internal methods

		#region Private methods

		/// <summary>
		/// Equal when both hold the same keys with values equal by object.Equals; key order does
		/// not matter. Neither argument may be null.
		/// </summary>
		private static bool Equals( IDictionary<string, object> x, IDictionary<string, object> y )
		{
			if( x.Count != y.Count )
				return false;

			object by;

			foreach( var keyValue in x )
			{
				if( !y.TryGetValue( keyValue.Key, out by ) )
					return false;

				if( !object.Equals( keyValue.Value, by ) )
					return false;
			}

			return true;
		}

		/// <summary>
		/// Reference-equal values give 0, null sorts before any non-null value, and otherwise a
		/// must implement IComparable. Descending negates: for a = 3 and b = 5, CompareTo gives a
		/// negative number, which Ascending returns as is and Descending turns positive.
		/// </summary>
		private static int Compare( object a, object b, ListSortDirection direction )
		{
			int ret;

			// Two separately boxed 5s are not the same reference, so they fall through to
			// CompareTo, which returns 0.
			if( a == b )
				ret = 0;
			else if( a == null )
				ret = -1;
			else if( b == null )
				ret = 1;
			else
			{
				var comparable = a as IComparable;

				if( comparable == null )
					throw new InvalidOperationException( "An attempt was made to compare objects that do not implement IComparable." );

				ret = comparable.CompareTo( b );
			}

			if( direction == ListSortDirection.Ascending )
				return ret;

			return -ret;
		}

		/// <summary>
		/// Reads each sort property of the item at dataPath and adds it to storage; Add throws if
		/// storage already holds that key.
		/// </summary>
		private static void FillKeyValuesFromItem( IDataSourceWrapperHelper dataHelper, DataPath dataPath, IEnumerable<SortDescription> sortOrder, IDictionary<string, object> storage )
		{
			foreach( var sortDescription in sortOrder )
			{
				var propertyName = sortDescription.PropertyName;
				var value = dataHelper.GetMemberValue( propertyName, dataPath );

				storage.Add( propertyName, value );
			}
		}

		/// <summary>
		/// For each bound that is not open, makes sure both a target path and a target item are
		/// known, converting one from the other through dataHelper, then fills the bound's key
		/// values from the path. A bound given only as key values keeps them as they are.
		/// </summary>
		private void FillKeyValuesFromItems( IDataSourceWrapperHelper dataHelper, bool isDataSourcePrimaryKeyVolatile )
		{
			if( !SelectFromStart )
			{
				var targetPath = this.StartRangeInfos.TargetPath;
				var targetItem = this.StartRangeInfos.TargetItem;

				if( ( targetPath == null ) && ( targetItem != null ) )
				{
					// An item bound cannot be turned into a path when primary keys may change, so
					// Freeze throws instead.
					if( isDataSourcePrimaryKeyVolatile )
						throw new NotSupportedException( "An attempt was made to add a selection range that defines an item as the start or end range infos to a data source whose primary keys may have changed." );

					targetPath = dataHelper.Convert( targetItem );
					if( targetPath == null )
						throw new NotSupportedException( "Unusable starting item." );

					StartRangeInfos.SetTargetPath( targetPath );
				}
				else if( ( targetPath != null ) && ( targetItem == null ) )
				{
					targetItem = dataHelper.ConvertBack( targetPath );
					if( targetItem == null )
						throw new NotSupportedException( "Unusable starting item." );

					StartRangeInfos.SetTargetItem( targetItem );
				}

				// Whether the path was given or just converted, the key values come from the item
				// at that path, one per sort description.
				if( targetPath != null )
					FillKeyValuesFromItem( dataHelper, targetPath, SortDescriptions, StartRangeInfos );
			}

			// Mirrors the start-bound steps for the end bound.
			if( !SelectToEnd )
			{
				var targetPath = this.EndRangeInfos.TargetPath;
				var targetItem = this.EndRangeInfos.TargetItem;

				if( ( targetPath == null ) && ( targetItem != null ) )
				{
					if( isDataSourcePrimaryKeyVolatile )
						throw new InvalidOperationException( "An attempt was made to add a selection range that defines an item as the start or end range infos to a data source whose primary keys may have changed." );

					targetPath = dataHelper.Convert( targetItem );
					if( targetPath == null )
						throw new NotSupportedException( "Unusable ending item." );

					EndRangeInfos.SetTargetPath( targetPath );
				}
				else if( ( targetPath != null ) && ( targetItem == null ) )
				{
					targetItem = dataHelper.ConvertBack( targetPath );
					if( targetItem == null )
						throw new NotSupportedException( "Unusable ending item." );

					EndRangeInfos.SetTargetItem( targetItem );
				}

				if( targetPath != null )
					FillKeyValuesFromItem( dataHelper, targetPath, SortDescriptions, EndRangeInfos );
			}
		}

		/// <summary>
		/// When the start lies after the end in the current sort order, the two dictionaries swap
		/// roles, so callers always get the earlier bound as lower, each with its own IsInclusive
		/// flag.
		/// </summary>
		private void GetBounds( out IDictionary<string, object> lowerBound, out bool isLowerBoundInclusive, out IDictionary<string, object> upperBound, out bool isUpperBoundInclusive )
		{
			if( IsStartRangeBeforeEndRange )
			{
				lowerBound = this.StartRangeInfos;
				isLowerBoundInclusive = this.StartRangeInfos.IsInclusive;

				upperBound = this.EndRangeInfos;
				isUpperBoundInclusive = this.EndRangeInfos.IsInclusive;
			}
			else
			{
				lowerBound = this.EndRangeInfos;
				isLowerBoundInclusive = this.EndRangeInfos.IsInclusive;

				upperBound = this.StartRangeInfos;
				isUpperBoundInclusive = this.StartRangeInfos.IsInclusive;
			}
		}

		/// <summary>
		/// Overload for callers that need only the dictionaries.
		/// </summary>
		private void GetBounds( out IDictionary<string, object> lowerBound, out IDictionary<string, object> upperBound )
		{
			bool isLowerBoundInclusive, isUpperBoundInclusive;

			this.GetBounds( out lowerBound, out isLowerBoundInclusive, out upperBound, out isUpperBoundInclusive );
		}

		/// <summary>
		/// Walks the sort descriptions while both bounds hold equal values; the first property
		/// where they differ sets both flags false, and the first property missing from one bound
		/// marks the bound that has it as a child of the other. With sort on Country then City,
		/// lower {Country=CA, City=X} and upper {Country=CA} match on Country, then City is only in
		/// lower, so lower is a child of upper. With no sort descriptions both flags stay false.
		/// </summary>
		private void SetBoundsRelation()
		{
			m_isLowerBoundChildOfUpperBound = false;
			m_isUpperBoundChildOfLowerBound = false;

			IDictionary<string, object> lowerBound, upperBound;

			this.GetBounds( out lowerBound, out upperBound );

			string propertyName;
			object lowerBoundValue, upperBoundValue;
			bool hasLowerBoundValue, hasHigherBoundValue, valueAreEqual;

			foreach( var sortDescription in this.SortDescriptions )
			{
				propertyName = sortDescription.PropertyName;

				hasLowerBoundValue = lowerBound.TryGetValue( propertyName, out lowerBoundValue );
				hasHigherBoundValue = upperBound.TryGetValue( propertyName, out upperBoundValue );

				// If every property is present and equal in both bounds, the loop ends with both
				// flags true.
				if( hasLowerBoundValue && hasHigherBoundValue )
				{
					valueAreEqual = object.Equals( lowerBoundValue, upperBoundValue );

					m_isLowerBoundChildOfUpperBound = valueAreEqual;
					m_isUpperBoundChildOfLowerBound = valueAreEqual;

					if( valueAreEqual )
						continue;
					else
						break;
				}

				m_isLowerBoundChildOfUpperBound = hasLowerBoundValue && !hasHigherBoundValue;
				// When neither bound has the property, both flags end false.
				m_isUpperBoundChildOfLowerBound = hasLowerBoundValue ? false : hasHigherBoundValue;
				break;
			}
		}

		/// <summary>
		/// Decides at the first sort property whose item value differs from the lower bound's:
		/// greater, after the sort direction, means after. Reaching a property the lower bound
		/// lacks returns true if the upper bound is a child of the lower one or the bound is
		/// inclusive. With lower {Country=CA} exclusive and upper {Country=CA, City=Z}, an item
		/// with Country=CA ties on Country, then hits the unconstrained City and is accepted
		/// because upper is a child of lower.
		/// </summary>
		private bool IsAfterLowerBound( DataPath dataPath )
		{
			if( this.SelectFromStart )
				return true;

			bool isInclusive;

			var lowerBound = this.GetLowerBound( out isInclusive );
			var treatLowerBoundAsUpperBound = this.IsUpperBoundChildOfLowerBound;

			string propertyName;
			object rangeValue, itemValue;
			int compareResult;

			foreach( var sortDescription in this.SortDescriptions )
			{
				propertyName = sortDescription.PropertyName;

				// Determines whether there is any constraint on this property.
				if( !lowerBound.TryGetValue( propertyName, out rangeValue ) )
				{
					// There is no constraint on this property. Stop here and return the result accordingly.
					return treatLowerBoundAsUpperBound || isInclusive;
				}

				// Determines if the item is after the lower bound.
				// If the compare result is different from 0 then the whole operation is finished.
				// If the result is 0 then the work is not completed yet as the values may be different
				// when looking at next properties (if any is left).
				// Therefore, we will only continue looking at next properties if the question
				// on this one is irresolvable.
				itemValue = m_dataHelper.GetMemberValue( propertyName, dataPath );
				// Compare applies the sort direction, so for a descending property a larger item
				// value counts as before the bound.
				compareResult = Compare( itemValue, rangeValue, sortDescription.Direction );
				if( compareResult != 0 )
					return ( compareResult > 0 );
			}

			// If the work is not done yet, returns isInclusive
			// as it means that the item values match every sort descriptions.
			return isInclusive;
		}

		/// <summary>
		/// Mirror of IsAfterLowerBound: a smaller value after the sort direction means before, and
		/// reaching a property the upper bound lacks returns true if the lower bound is a child of
		/// the upper one or the bound is inclusive.
		/// </summary>
		private bool IsBeforeUpperBound( DataPath dataPath )
		{
			if( this.SelectToEnd )
				return true;

			bool isInclusive;

			var upperBound = this.GetUpperBound( out isInclusive );
			var treatUpperBoundAsLowerBound = this.IsLowerBoundChildOfUpperBound;

			string propertyName;
			object rangeValue, itemValue;
			int compareResult;

			foreach( var sortDescription in this.SortDescriptions )
			{
				propertyName = sortDescription.PropertyName;

				// Determines whether there is any constraint on this property.
				if( !upperBound.TryGetValue( propertyName, out rangeValue ) )
				{
					// There is no constraint on this property. Stop here and return the result accordingly.
					return treatUpperBoundAsLowerBound || isInclusive;
				}

				// Determines if the item is before the upper bound.
				// If the compare result is different from 0 then the whole operation is finished.
				// If the result is 0 then the work is not completed yet as the values may be different
				// when looking at next properties (if any is left).
				// Therefore, we will only continue looking at next properties if the question
				// on this one is irresolvable.
				itemValue = m_dataHelper.GetMemberValue( propertyName, dataPath );
				compareResult = Compare( itemValue, rangeValue, sortDescription.Direction );
				if( compareResult != 0 )
					return ( compareResult < 0 );
			}

			// If the work is not done yet, returns isInclusive
			// as it means that the item values match every sort descriptions.
			return isInclusive;
		}

		/// <summary>
		/// A path that cannot be resolved to an item counts as filtered out, as does any item
		/// rejected by Filter or by the FilterExpression predicate.
		/// </summary>
		private bool IsFilteredOut( DataPath dataPath )
		{
			if( dataPath == null )
				return true;

			var data = m_dataHelper.ConvertBack( dataPath );
			if( data == null )
				return true;

			if( ( this.Filter != null ) && !this.Filter( data ) )
				return true;

			if( this.FilterExpression != null )
			{
				// The predicate is built once, for the type of the first item checked, and reused
				// for every later item.
				if( m_filterExpressionPredicate == null )
				{
					var predicateBuilder = new PredicateBuilder( this.FilterExpression );
					m_filterExpressionPredicate = predicateBuilder.ToPredicate( data.GetType() );
				}

				if( !m_filterExpressionPredicate( data ) )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Used by the SelectionType setter and by Freeze, so a second Freeze throws.
		/// </summary>
		private void CheckFrozen()
		{
			if( this.IsFrozen )
				throw new InvalidOperationException( "The Selection is read only." );
		}

		#endregion Private methods

		#region Nested classes

		/// <summary>
		/// Wraps a Dictionary and adds a target item and path. Every write first checks IsReadOnly,
		/// which follows the owner's frozen state, then raises DictionaryChanging before the change
		/// and DictionaryChanged after it; rejected writes raise no event.
		/// </summary>
		public abstract class NotificationDictionary<TKey, TValue> : IDictionary<TKey, TValue>
		{
			#region Constructors

			internal NotificationDictionary( SelectionRange selectionRange )
			{
				m_selectionRange = selectionRange;
			}

			#endregion Constructors

			#region Public

			internal object TargetItem
			{
				get
				{
					return m_targetItem;
				}
			}

			internal DataPath TargetPath
			{
				get
				{
					return m_targetPath;
				}
			}

			#endregion Public

			#region Events

			public event EventHandler DictionaryChanging;
			public event EventHandler DictionaryChanged;

			#endregion Events

			#region IDictionary<TKey,TValue> Members

			public void Add( TKey key, TValue value )
			{
				CheckReadOnly();
				this.OnDictionaryChanging();

				this.m_wrappedDictionary.Add( key, value );

				this.OnDictionaryChanged();
			}

			public bool ContainsKey( TKey key )
			{
				return this.m_wrappedDictionary.ContainsKey( key );
			}

			public ICollection<TKey> Keys
			{
				get
				{
					return this.m_wrappedDictionary.Keys;
				}
			}

			/// <summary>
			/// Both events are raised even when the key is absent and nothing is removed.
			/// </summary>
			public bool Remove( TKey key )
			{
				CheckReadOnly();
				this.OnDictionaryChanging();

				var returnValue = this.m_wrappedDictionary.Remove( key );

				this.OnDictionaryChanged();

				return returnValue;
			}

			public bool TryGetValue( TKey key, out TValue value )
			{
				return this.m_wrappedDictionary.TryGetValue( key, out value );
			}

			public ICollection<TValue> Values
			{
				get
				{
					return m_wrappedDictionary.Values;
				}
			}

			public TValue this[ TKey key ]
			{
				get
				{
					return this.m_wrappedDictionary[ key ];
				}
				set
				{
					CheckReadOnly();
					this.OnDictionaryChanging();

					this.m_wrappedDictionary[ key ] = value;

					this.OnDictionaryChanged();
				}
			}

			#endregion IDictionary<TKey,TValue> Members

			#region ICollection<KeyValuePair<TKey,TValue>> Members

			public void Add( KeyValuePair<TKey, TValue> item )
			{
				CheckReadOnly();
				this.OnDictionaryChanging();

				( (ICollection<KeyValuePair<TKey, TValue>>)this.m_wrappedDictionary ).Add( item );

				this.OnDictionaryChanged();
			}

			/// <summary>
			/// Besides the key values, drops the target item and path and clears the owner's
			/// single-item flag, which turns this bound into an open end.
			/// </summary>
			public void Clear()
			{
				CheckReadOnly();
				this.OnDictionaryChanging();

				this.m_wrappedDictionary.Clear();
				this.m_targetItem = null;
				this.m_targetPath = null;

				this.m_selectionRange.m_isSingleItem = false;

				this.OnDictionaryChanged();
			}

			public bool Contains( KeyValuePair<TKey, TValue> item )
			{
				return ( (ICollection<KeyValuePair<TKey, TValue>>)this.m_wrappedDictionary ).Contains( item );
			}

			public void CopyTo( KeyValuePair<TKey, TValue>[] array, int arrayIndex )
			{
				( (ICollection<KeyValuePair<TKey, TValue>>)this.m_wrappedDictionary ).CopyTo( array, arrayIndex );
			}

			public int Count
			{
				get
				{
					return this.m_wrappedDictionary.Count;
				}
			}

			/// <summary>
			/// True once the owning range is frozen.
			/// </summary>
			public bool IsReadOnly
			{
				get
				{
					return this.m_selectionRange.IsFrozen || ( (ICollection<KeyValuePair<TKey, TValue>>)this.m_wrappedDictionary ).IsReadOnly;
				}
			}

			public bool Remove( KeyValuePair<TKey, TValue> item )
			{
				CheckReadOnly();
				this.OnDictionaryChanging();

				var returnValue = ( (ICollection<KeyValuePair<TKey, TValue>>)this.m_wrappedDictionary ).Remove( item );

				this.OnDictionaryChanged();

				return returnValue;
			}

			#endregion ICollection<KeyValuePair<TKey,TValue>> Members

			#region IEnumerable<KeyValuePair<TKey,TValue>> Members

			public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
			{
				return ( (IEnumerable<KeyValuePair<TKey, TValue>>)this.m_wrappedDictionary ).GetEnumerator();
			}

			#endregion IEnumerable<KeyValuePair<TKey,TValue>> Members

			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ( (IEnumerable)this.m_wrappedDictionary ).GetEnumerator();
			}

			#endregion IEnumerable Members

			#region Protected

			protected void OnDictionaryChanging()
			{
				if( this.DictionaryChanging != null )
					this.DictionaryChanging( this, EventArgs.Empty );
			}

			protected void OnDictionaryChanged()
			{
				if( this.DictionaryChanged != null )
					this.DictionaryChanged( this, EventArgs.Empty );
			}

			protected void CheckReadOnly()
			{
				if( this.IsReadOnly )
					throw new InvalidOperationException( "The collection is read only." );
			}

			#endregion Protected

			#region Internal

			/// <summary>
			/// Sets the target without clearing key values, without the read-only check and without
			/// raising events.
			/// </summary>
			internal void SetTargetItem( object item )
			{
				m_targetItem = item;
			}

			internal void SetTargetPath( DataPath path )
			{
				m_targetPath = path;
			}

			#endregion Internal

			#region Members

			private SelectionRange m_selectionRange;
			private DataPath m_targetPath;
			private object m_targetItem;
			private Dictionary<TKey, TValue> m_wrappedDictionary = new Dictionary<TKey, TValue>();

			#endregion Members
		}

		public sealed class StartRangeDictionary : NotificationDictionary<string, object>
		{
			#region Constructors

			internal StartRangeDictionary( SelectionRange selectionRange )
				: base( selectionRange )
			{
			}

			#endregion Constructors

			#region Public

			public bool IsInclusive
			{
				get
				{
					return m_isInclusive;
				}
				set
				{
					this.CheckReadOnly();

					m_isInclusive = value;
				}
			}

			#endregion Public

			#region Internal properties

			/// <summary>
			/// Open start: no target path, no target item and no key values.
			/// </summary>
			internal bool SelectFromStart
			{
				get
				{
					// If the range doesn't select items from the item at the first position,
					// one or more key values is set OR any TargetInfos is set, and dictionary is also empty.
					return ( TargetPath == null ) && ( TargetItem == null ) && ( this.Count == 0 );
				}
			}

			#endregion Internal properties

			#region Public methods

			/// <summary>
			/// Clearing leaves the bound open, so the range starts at the first item.
			/// </summary>
			public void FromStart()
			{
				this.Clear();
			}

			/// <summary>
			/// Clear runs first, so earlier key values and any path are dropped and only the item
			/// remains until Freeze converts it to a path.
			/// </summary>
			public void FromItem( object item )
			{
				this.Clear();
				this.SetTargetItem( item );
			}

			#endregion Public methods

			#region Internal methods

			internal void FromPath( DataPath path )
			{
				this.Clear();
				this.SetTargetPath( path );
			}

			#endregion Internal methods

			#region Members

			/// <summary>
			/// Bounds are inclusive unless set otherwise.
			/// </summary>
			private bool m_isInclusive = true;

			#endregion Members
		}

		public sealed class EndRangeDictionary : NotificationDictionary<string, object>
		{
			#region Constructors

			internal EndRangeDictionary( SelectionRange selectionRange )
				: base( selectionRange )
			{
			}

			#endregion Constructors

			#region Public

			public bool IsInclusive
			{
				get
				{
					return m_isInclusive;
				}
				set
				{
					this.CheckReadOnly();

					m_isInclusive = value;
				}
			}

			#endregion Public

			#region Internal properties

			/// <summary>
			/// Open end: the same three conditions as SelectFromStart.
			/// </summary>
			internal bool SelectToEnd
			{
				get
				{
					// If the range doesn't select items up to the item at the last position,
					// one or more key values is set OR any TargetInfos is set, and dictionary is also empty.
					return ( TargetPath == null ) && ( TargetItem == null ) && ( this.Count == 0 );
				}
			}

			#endregion Internal properties

			#region Public methods

			public void ToEnd()
			{
				this.Clear();
			}

			/// <summary>
			/// Same as FromItem, for the end bound.
			/// </summary>
			public void ToItem( object item )
			{
				this.Clear();
				this.SetTargetItem( item );
			}

			#endregion Public methods

			#region Internal methods

			internal void ToPath( DataPath path )
			{
				this.Clear();
				this.SetTargetPath( path );
			}

			#endregion Internal methods

			#region Members

			private bool m_isInclusive = true;

			#endregion Members
		}

		#endregion Nested classes

		#region Members

		/// <summary>
		/// Backing list for SortDescriptions; Freeze replaces its contents with the context's
		/// order.
		/// </summary>
		readonly List<SortDescription> m_sortDescriptions = new List<SortDescription>( 0 );
		SelectionType m_selectionType;
		FilterExpressionBase m_filterExpression;
		/// <summary>
		/// Predicate compiled from FilterExpression by IsFilteredOut and reused afterward.
		/// </summary>
		Func<object, bool> m_filterExpressionPredicate;
		Predicate<object> m_filter;
		readonly StartRangeDictionary m_startRange;
		readonly EndRangeDictionary m_endRange;
		/// <summary>
		/// Set by the single-item constructors or copied from another range; cleared by either
		/// dictionary's Clear.
		/// </summary>
		bool m_isSingleItem;
		/// <summary>
		/// True unless one of the criteria constructors or a copy clears it.
		/// </summary>
		readonly bool m_useDefaultDataRangeContext = true;
		DataRangeContext m_dataRangeContext;
		/// <summary>
		/// Lazy caches; null means not yet computed.
		/// </summary>
		bool? m_isStartRangeBeforeEndRange;
		bool? m_isLowerBoundChildOfUpperBound;
		bool? m_isUpperBoundChildOfLowerBound;
		bool m_frozen;
		/// <summary>
		/// Set by Freeze and read by the Contains helpers.
		/// </summary>
		IDataSourceWrapperHelper m_dataHelper;

		#endregion Members
	}
}
