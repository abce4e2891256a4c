/*
 * A disposable enumerator base that raises DataChanged and turns one DataSourceChangedEventArgs,
 * under a context, into a sequence of event args.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	internal interface IDataEnumerator : IDisposable
	{
		event EventHandler<DataChangedEventArgs> DataChanged;
		IEnumerable<DataSourceChangedEventArgs> TransformDataSourceChangedEventArgs( DataSourceContext context, DataSourceChangedEventArgs e );
	}
}
