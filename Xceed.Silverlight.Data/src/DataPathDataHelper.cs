/*
 * Passes DataPath values through unchanged above the generic helper, which does the actual
 * RawDataItem wrapping, so this layer offers a DataPath-to-DataPath interface.
 */
using System;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
	[DebuggerStepThrough()]
	internal sealed class DataPathDataHelper : ContextualParentDataHelper<DataPath, DataPath, RawDataItem>
	{
		internal DataPathDataHelper( DataPathDataHelper<object> childDataHelper )
			: base( childDataHelper )
		{
		}

		#region IContextualDataHelper/IDataHelper Members

		public override DataPath Convert( DataSourceContext context, DataPath value )
		{
			return value;
		}

		public override DataPath ConvertBack( DataSourceContext context, DataPath value )
		{
			return value;
		}

		#endregion
	}
}
