/*
 * Disposable range reader: BeginGetNext and EndGetNext fetch the next result, while IsGettingNext
 * and GetNextCompleted track a call in progress.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal interface IDataRangeEnumerator : IDisposable
	{
		bool IsGettingNext { get; }
		event EventHandler GetNextCompleted;

		IAsyncResult BeginGetNext( AsyncCallback callback, object state );
		GetNextResult EndGetNext( IAsyncResult asyncResult );

		void Reset();
	}
}
