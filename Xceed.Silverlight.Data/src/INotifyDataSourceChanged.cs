/*
 * Raises DataSourceChanged; DataSourceChangedEventManager subscribes to it to serve weak
 * listeners.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal interface INotifyDataSourceChanged
	{
		event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;	
	}
}
