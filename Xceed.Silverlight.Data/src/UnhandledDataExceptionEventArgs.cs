/*
 * Carries an exception raised during data work to event handlers, which can mark it Handled and
 * choose a Result; the exception and the retry count stay fixed after construction.
 */
using System;

namespace Xceed.Silverlight.Data
{
	public sealed class UnhandledDataExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// Constructors given no default result use ErrorResultAction.ThrowException, and those
		/// given no retry count use 0.
		/// </summary>
		internal UnhandledDataExceptionEventArgs( Exception exception )
			: this( exception, ErrorResultAction.ThrowException, 0 )
		{
		}

		internal UnhandledDataExceptionEventArgs( Exception exception, int retryCount )
			: this( exception, ErrorResultAction.ThrowException, retryCount )
		{
		}
		
		internal UnhandledDataExceptionEventArgs( Exception exception, ErrorResultAction defaultResult )
			: this( exception, defaultResult, 0 )
		{
		}

		internal UnhandledDataExceptionEventArgs( Exception exception, ErrorResultAction defaultResult, int retryCount )
		{
			this.Exception = exception;
			this.Result = defaultResult;
			this.RetryCount = retryCount;
		}

		public bool Handled
		{
			get;
			set;
		}

		public ErrorResultAction Result
		{
			get;
			set;
		}

		public Exception Exception
		{
			get;
			private set;
		}
		
		public int RetryCount
		{
			get;
			private set;
		}
	}
}
