/*
 * Base for a chain of data helpers in which each layer owns one child and translates between its
 * own DataPath shape and the child's. Calls that bring a path from above convert it down with
 * ConvertBack before delegating. DeepConvert converts upward after the child has built its path,
 * so the layers stack like inverse functions. Here Convert and ConvertBack are identities, and
 * subclasses override them to reshape paths. Comparisons are delegated through an ICompareHelper
 * cast of the child.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using Xceed.Silverlight.Data.Threading;

namespace Xceed.Silverlight.Data
{
	[DebuggerStepThrough()]
	internal abstract class ParentDataHelper : IDataHelper
	{
		protected ParentDataHelper( IDataHelper childDataHelper )
		{
			if( childDataHelper == null )
				throw new ArgumentNullException( "childDataHelper" );

			m_childDataHelper = childDataHelper;
		}

		protected IDataHelper ChildDataHelper
		{
			get
			{
				return m_childDataHelper;
			}
		}

		#region IDataHelper implementation

		public virtual object GetMemberValue( string propertyPath, DataPath item )
		{
			DataPath child = this.ConvertBack( item );
			return m_childDataHelper.GetMemberValue( propertyPath, child );
		}

		public virtual bool TryGetMemberValue( string propertyPath, DataPath item, out object value )
		{
			DataPath child = this.ConvertBack( item );
			return m_childDataHelper.TryGetMemberValue( propertyPath, child, out value );
		}

		public virtual DataPath Convert( DataPath value )
		{
			return value;
		}

		public virtual DataPath ConvertBack( DataPath value )
		{
			return value;
		}

		/// <summary>
		/// The order matters: the child first builds its path from the raw object, then this layer
		/// converts it; DeepConvertBack undoes the same steps in reverse.
		/// </summary>
		public virtual DataPath DeepConvert( object value )
		{
			DataPath childValue = m_childDataHelper.DeepConvert( value );
			return this.Convert( childValue );
		}

		public virtual object DeepConvertBack( DataPath value )
		{
			DataPath childValue = this.ConvertBack( value );
			return m_childDataHelper.DeepConvertBack( childValue );
		}

		public virtual int Compare( DataPath firstItem, DataPath secondItem )
		{
			var firstChildItem = this.ConvertBack( firstItem );
			var secondChildItem = this.ConvertBack( secondItem );
			return ( ( ICompareHelper )m_childDataHelper ).Compare( firstChildItem, secondChildItem );
		}

		/// <summary>
		/// Boundary positions are settled here. An item position becomes a path comparison in which
		/// both sides are converted; any other position goes to the child with the item converted
		/// and the position unchanged.
		/// </summary>
		public virtual int Compare( DataPath item, SourcePosition position )
		{
			if( position.IsBeforeFirst )
				return 1;
			else if( position.IsAfterLast )
				return -1;
			else
			{
				var itemPosition = position as ItemPosition;
				if( itemPosition != null )
					return this.Compare( item, ( DataPath )itemPosition.Item );
				else
				{
					var childItem = this.ConvertBack( item );
					return ( ( ICompareHelper )m_childDataHelper ).Compare( childItem, position );
				}
			}
		}

		public int Compare( SourcePosition position, DataPath item )
		{
			return -this.Compare( item, position );
		}

		/// <summary>
		/// Only the first position's boundary flags are checked here. An item position on either
		/// side becomes an item comparison, which also deals with the other side's boundaries; two
		/// non-item positions go to the child.
		/// </summary>
		public int Compare( SourcePosition firstPosition, SourcePosition secondPosition )
		{
			if( object.ReferenceEquals( firstPosition, secondPosition ) )
				return 0;
			else if( firstPosition.IsBeforeFirst )
				return -1;
			else if( firstPosition.IsAfterLast )
				return 1;
			else
			{
				var firstItemPosition = firstPosition as ItemPosition;
				if( firstItemPosition != null )
					return this.Compare( ( DataPath )firstItemPosition.Item, secondPosition );
				else
				{
					var secondItemPosition = secondPosition as ItemPosition;
					if( secondItemPosition != null )
						return this.Compare( firstPosition, ( DataPath )secondItemPosition.Item );
					else
						return ( ( ICompareHelper )m_childDataHelper ).Compare( firstPosition, secondPosition );
				}
			}
		}

		public virtual int Compare( IList<SortDescription> sortDescriptions, DataPath firstItem, DataPath secondItem )
		{
			var firstChildItem = this.ConvertBack( firstItem );
			var secondChildItem = this.ConvertBack( secondItem );
			return ( ( ICompareHelper )m_childDataHelper ).Compare( sortDescriptions, firstChildItem, secondChildItem );
		}

		public int Compare( string propertyPath, object firstValue, object secondValue )
		{
			// Member values are already plain values, so they pass down without any path
			// conversion.
			return ( ( ICompareHelper )m_childDataHelper ).Compare( propertyPath, firstValue, secondValue );
		}

		public virtual void Invalidate( DataPath item )
		{
			var childItem = this.ConvertBack( item );
			m_childDataHelper.Invalidate( childItem );
		}

		public IEnumerable<SortDescription> GetCurrentCompleteSortOrder()
		{
			return m_childDataHelper.GetCurrentCompleteSortOrder();
		}

		#endregion

		readonly IDataHelper m_childDataHelper;
	}
}
