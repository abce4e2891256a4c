/*
 * Base handler contract that raises SourceChanged with SourceChangedEventArgs.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal interface IHandler
	{
		event EventHandler<SourceChangedEventArgs> SourceChanged;
	}
}
