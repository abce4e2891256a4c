/*
 * Path-based counterpart of the contextual group base: it adds group queries on top of
 * ParentDataHelper by converting each path with ConvertBack and asking the IGroupDataHelper child.
 * A subclass that overrides ConvertBack therefore changes what the child sees in all three group
 * calls.
 */
using System;
using System.Diagnostics;
using Xceed.Silverlight.Data.Threading;

namespace Xceed.Silverlight.Data
{
	[DebuggerStepThrough()]
	internal abstract class GroupParentDataHelper : ParentDataHelper, IGroupDataHelper
	{
		protected GroupParentDataHelper( IGroupDataHelper childDataHelper )
			: base( childDataHelper )
		{
			if( childDataHelper == null )
				throw new ArgumentNullException( "childDataHelper" );

			// Keeps a group-typed reference to the same child the base holds, so group calls need
			// no cast.
			m_childDataHelper = childDataHelper;
		}

		protected IGroupDataHelper ChildDataHelper
		{
			get
			{
				return m_childDataHelper;
			}
		}

		#region IGroupDataHelper implementation

		public virtual bool IsGroupPath( DataPath item )
		{
			DataPath child = this.ConvertBack( item );
			return m_childDataHelper.IsGroupPath( child );
		}

		public virtual DataPath GetGroupPath( DataPath item )
		{
			DataPath child = this.ConvertBack( item );
			return m_childDataHelper.GetGroupPath( child );
		}

		public virtual SortPosition CreateSortPosition( DataPath item, StartPosition startPosition )
		{
			DataPath child = this.ConvertBack( item );
			return m_childDataHelper.CreateSortPosition( child, startPosition );
		}

		#endregion

		readonly IGroupDataHelper m_childDataHelper;
	}
}
