/*
 * Implemented by objects that receive events from a weak event manager, given the manager type,
 * sender and arguments.
 */
using System;

namespace Xceed.Silverlight.Data.Utils
{
	internal interface ISLWeakEventListener
	{
		bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e );
	}
}
