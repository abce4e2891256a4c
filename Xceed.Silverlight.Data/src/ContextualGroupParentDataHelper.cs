/*
 * Base for helpers that sit above an IContextualGroupDataHelper and pass group queries down to it.
 * Each group method first maps the item through ConvertBack with the same context and then asks
 * the child. A subclass that reshapes paths therefore only needs to override Convert and
 * ConvertBack; here both return the path unchanged.
 */
using System;
using System.Diagnostics;
using Xceed.Silverlight.Data.Threading;

namespace Xceed.Silverlight.Data
{
	[DebuggerStepThrough()]
	internal abstract class ContextualGroupParentDataHelper : ContextualParentDataHelper, IContextualGroupDataHelper
	{
		protected ContextualGroupParentDataHelper( IContextualGroupDataHelper childDataHelper )
			: base( childDataHelper )
		{
			if( childDataHelper == null )
				throw new ArgumentNullException( "childDataHelper" );

			// Keeps a group-typed reference to the same child, so the group calls need no cast.
			m_childDataHelper = childDataHelper;
		}

		protected IContextualGroupDataHelper ChildDataHelper
		{
			get
			{
				return m_childDataHelper;
			}
		}

		#region IContextualGroupDataHelper implementation

		public override DataPath Convert( DataSourceContext context, DataPath value )
		{
			return value;
		}

		public override DataPath ConvertBack( DataSourceContext context, DataPath value )
		{
			return value;
		}

		public virtual bool IsGroupPath( DataSourceContext context, DataPath item )
		{
			DataPath child = this.ConvertBack( context, item );
			return m_childDataHelper.IsGroupPath( context, child );
		}

		public virtual DataPath GetGroupPath( DataSourceContext context, DataPath item )
		{
			DataPath child = this.ConvertBack( context, item );
			return m_childDataHelper.GetGroupPath( context, child );
		}

		public virtual SortPosition CreateSortPosition( DataSourceContext context, DataPath item, StartPosition startPosition )
		{
			DataPath child = this.ConvertBack( context, item );
			return m_childDataHelper.CreateSortPosition( context, child, startPosition );
		}

		#endregion

		readonly IContextualGroupDataHelper m_childDataHelper;
	}
}
