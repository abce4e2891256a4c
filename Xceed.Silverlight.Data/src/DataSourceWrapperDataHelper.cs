/*
 * Adapts the top IDataHelper of the chain to IDataSourceWrapperHelper, forwarding each call.
 * Convert and ConvertBack use the child's deep conversions, so a source object becomes a full
 * DataPath through every layer and back again. The comparisons cast the child to ICompareHelper,
 * so a child that does not implement it makes them throw InvalidCastException.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Xceed.Silverlight.Data.Threading;
using System.Windows.Threading;
using Xceed.Silverlight.Data.Threading.Operations;
using Xceed.Silverlight.Data.Utilities;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	internal sealed class DataSourceWrapperDataHelper : IDataSourceWrapperHelper
	{
		internal DataSourceWrapperDataHelper( IDataHelper childDataHelper )
		{
			if( childDataHelper == null )
				throw new ArgumentNullException( "childDataHelper" );

			m_childDataHelper = childDataHelper;
		}

		#region IDataSourceWrapperHelper implementation

		public object GetMemberValue( string propertyPath, DataPath path )
		{
			return m_childDataHelper.GetMemberValue( propertyPath, path );
		}

		public bool TryGetMemberValue( string propertyPath, DataPath path, out object value )
		{
			return m_childDataHelper.TryGetMemberValue( propertyPath, path, out value );
		}

		public DataPath Convert( object item )
		{
			return m_childDataHelper.DeepConvert( item );
		}

		public object ConvertBack( DataPath path )
		{
			return m_childDataHelper.DeepConvertBack( path );
		}

		public int Compare( DataPath firstPath, DataPath secondPath )
		{
			return ( ( ICompareHelper )m_childDataHelper ).Compare( firstPath, secondPath );
		}

		/// <summary>
		/// The caller's sort descriptions are passed down together with the paths, unchanged.
		/// </summary>
		public int Compare( IList<SortDescription> sortDescriptions, DataPath firstPath, DataPath secondPath )
		{
			return ( ( ICompareHelper )m_childDataHelper ).Compare( sortDescriptions, firstPath, secondPath );
		}

		#endregion

		readonly IDataHelper m_childDataHelper;
	}
}
