/*
 * Adds ItemCountChanged to IHandler; ISyncHandler and IAsyncHandler both extend it.
 */
using System;
using System.Windows;

namespace Xceed.Silverlight.Data
{
	internal interface ISourceHandler : IHandler
	{
		event EventHandler ItemCountChanged;
	}
}
