/*
 * Wraps each RawDataItem coming from the child helper into a one-level DataPath and unwraps it
 * again, giving the layers above a path-based view of raw items.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal sealed class DataPathDataHelper<TChildElement> : ContextualParentDataHelper<DataPath, RawDataItem, TChildElement>
	{
		internal DataPathDataHelper( IContextualDataHelper<TChildElement, RawDataItem> childDataHelper )
			: base( childDataHelper )
		{
		}

		#region IContextualDataHelper/IDataHelper Members

		public override DataPath Convert( DataSourceContext context, RawDataItem value )
		{
			if( value == null )
				throw new ArgumentNullException( "value" );

			return new DataPath( value );
		}

		public override RawDataItem ConvertBack( DataSourceContext context, DataPath value )
		{
			if( value == null )
				throw new ArgumentNullException( "value" );

			// Only a path holding a single item can be unwrapped; deeper paths, such as group
			// paths, are rejected.
			if( value.Depth != 1 )
				throw new DataInternalException( "Invalid DataPath." );

			return ( RawDataItem )( object )value[0];
		}

		#endregion IContextualDataHelper/IDataHelper Members
	}
}
