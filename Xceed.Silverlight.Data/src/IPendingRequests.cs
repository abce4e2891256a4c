/*
 * Reports whether requests are pending and raises HasPendingRequestsChanged for that flag.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal interface IPendingRequests
	{
		bool HasPendingRequests { get; }
		event EventHandler HasPendingRequestsChanged;
	}
}
