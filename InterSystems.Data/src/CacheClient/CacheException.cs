/*
 * Wraps one or more CacheError records in a DbException and logs through LogHelper when a
 * connection is supplied. Every constructor funnels into the three-argument one, which seeds the
 * error collection with its single error. Message joins all collected messages, while NativeError
 * and State read the first entry. GetObjectData stores the collection under "Errors" before
 * calling base serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Data.Common;
using System.Security.Permissions;

#pragma warning disable 1591

namespace InterSystems.Data.CacheClient
{
	[Serializable()] 
	public class CacheException : DbException
	{
		internal CacheException(string message) : this(new CacheError(message), null, null) {}
		internal CacheException(CacheError Error) : this(Error, null, null ) {}
		internal CacheException(string message, CacheADOConnection connection) : this(new CacheError(message), connection, null) {}
		internal CacheException(CacheError Error, CacheADOConnection connection) : this(Error, connection, null) {}
		/// <summary>
		/// Error must be non-null, because Error.Message is read for the base call before the body
		/// runs.
		/// </summary>
		internal CacheException(CacheError Error, CacheADOConnection connection, System.Exception ex) : base(Error.Message, ex)
		{
			if (connection != null)
			{
				// With an inner exception, the log also carries that exception's stack trace and
				// the current stack, skipping the two innermost frames.
				if( InnerException == null )
					new LogHelper(connection, Error.Message + ls + tab + "NativeError: " + Error.NativeError + "  State: " + Error.State );
				else
					new LogHelper(connection, Error.Message + ls + tab + "NativeError: " + Error.NativeError + "  State: " + Error.State + ls +
										   " InnerException StackTrace: " + ls + InnerException.StackTrace + ls + new System.Diagnostics.StackTrace(2).ToString());
			}
			_errors = new CacheErrorCollection();
			_errors.Add(Error);
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)] 
		public override void GetObjectData(SerializationInfo si, StreamingContext context) 
		{
			if (null == si)
				throw new System.ArgumentNullException("si");
			si.AddValue("Errors", _errors, typeof(CacheErrorCollection));
			base.GetObjectData(si, context);
		}

		private bool ShouldSerializeErrors()
		{ 
			return(null != _errors && 0 < _errors.Count);
		}		

		CacheErrorCollection _errors;

		public CacheErrorCollection Errors
		{
			get
			{
				// Creating an empty collection on demand means Errors never returns null.
				if (null == _errors) 
				{
					_errors = new CacheErrorCollection();
				}
				return _errors;
			}
		} 
		public override string Message
		{
			get
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				// Example: errors with messages "A" and "B" give "A B"; with no errors the result
				// is an empty string.
				for (int i = 0; i < Errors.Count; i++) 
				{
					if (0 < i) 
					{
						builder.Append(" ");
					}
					builder.Append(Errors[i].Message);
				}
				return builder.ToString();
			}
		}
		/// <summary>
		/// NativeError and State report only the first error; later entries are ignored here.
		/// </summary>
		public int NativeError { get { return Errors[0].NativeError; } }
		public string State { get { return Errors[0].State; } }
		private static string ls = Environment.NewLine;
		private static string tab = "\t";

	}
}
