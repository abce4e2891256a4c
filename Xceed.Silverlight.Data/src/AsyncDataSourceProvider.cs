/*
 * An abstract base for providers whose queries run asynchronously. It reports filtering, skipping
 * and sorting as supported, and it is asynchronous with caching and buffering allowed. Each of the
 * four internal Begin/End query pairs (count, data, group count, stat) forwards unchanged to a
 * matching protected abstract pair that a subclass implements. Callers must pass the IAsyncResult
 * from each Begin call to the matching End call. The class also stores a query request interval,
 * zero by default, and a buffer configuration, a DynamicBufferConfiguration by default.
 */
using System;

using SysTimeSpan = System.TimeSpan;
using SysIAsyncResult = System.IAsyncResult;
using SysAsyncCallback = System.AsyncCallback;

namespace Xceed.Silverlight.Data
{
	public abstract class AsyncDataSourceProvider : DataSourceProvider, IAsyncDataSourceProvider, IBufferConfigurable
	{
		protected AsyncDataSourceProvider()
		{
		}

		public override bool CanFilter
		{
			get
			{
				return true;
			}
		}

		public override bool CanSkip
		{
			get
			{
				return true;
			}
		}

		internal sealed override bool CanSort
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Stored as given, with no range or sign check; it starts at TimeSpan.Zero.
		/// </summary>
		public SysTimeSpan QueryRequestInterval
		{
			get
			{
				return m_queryRequestInterval;
			}
			set
			{
				m_queryRequestInterval = value;
			}
		}

		public BufferConfiguration BufferConfiguration
		{
			get
			{
				return m_bufferConfiguration;
			}
			set
			{
				// The value is assigned only when it differs by reference, so null is accepted and
				// replaces the default configuration.
				if( value != m_bufferConfiguration )
				{
					m_bufferConfiguration = value;
				}
			}
		}

		internal sealed override bool IsAsynchronous
		{
			get
			{
				return true;
			}
		}

		internal override bool IsCachingAllowed
		{
			get
			{
				return true;
			}
		}

		internal override bool IsBufferingAllowed
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Subclass contract: each Begin method starts a query and returns an IAsyncResult. The
		/// matching End method receives that same object and produces the typed result.
		/// </summary>
		protected abstract SysIAsyncResult BeginExecuteCountQuery( CountQueryParameters queryParameters, SysAsyncCallback callback, object state );

		protected abstract CountQueryResult EndExecuteCountQuery( SysIAsyncResult asyncResult );

		protected abstract SysIAsyncResult BeginExecuteDataQuery( DataQueryParameters queryParameters, SysAsyncCallback callback, object state );

		protected abstract DataQueryResult EndExecuteDataQuery( SysIAsyncResult asyncResult );

		protected abstract SysIAsyncResult BeginExecuteGroupCountQuery( GroupCountQueryParameters queryParameters, SysAsyncCallback callback, object state );

		protected abstract GroupCountQueryResult EndExecuteGroupCountQuery( SysIAsyncResult asyncResult );

		protected abstract SysIAsyncResult BeginExecuteStatQuery( StatQueryParameters queryParameters, SysAsyncCallback callback, object state );

		protected abstract StatQueryResult EndExecuteStatQuery( SysIAsyncResult asyncResult );

		/// <summary>
		/// The Core overrides add no logic of their own. Parameters, callback and state pass
		/// straight to the subclass, so a subclass controls threading and error reporting.
		/// </summary>
		internal override SysIAsyncResult BeginExecuteCountQueryCore( CountQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return this.BeginExecuteCountQuery( queryParameters, callback, state );
		}

		internal override CountQueryResult EndExecuteCountQueryCore( SysIAsyncResult asyncResult )
		{
			return this.EndExecuteCountQuery( asyncResult );
		}

		internal override SysIAsyncResult BeginExecuteDataQueryCore( DataQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return this.BeginExecuteDataQuery( queryParameters, callback, state );
		}

		internal override DataQueryResult EndExecuteDataQueryCore( SysIAsyncResult asyncResult )
		{
			return this.EndExecuteDataQuery( asyncResult );
		}

		internal override SysIAsyncResult BeginExecuteGroupCountQueryCore( GroupCountQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return this.BeginExecuteGroupCountQuery( queryParameters, callback, state );
		}

		internal override GroupCountQueryResult EndExecuteGroupCountQueryCore( SysIAsyncResult asyncResult )
		{
			return this.EndExecuteGroupCountQuery( asyncResult );
		}

		internal override SysIAsyncResult BeginExecuteStatQueryCore( StatQueryParameters queryParameters, SysAsyncCallback callback, object state )
		{
			return this.BeginExecuteStatQuery( queryParameters, callback, state );
		}

		internal override StatQueryResult EndExecuteStatQueryCore( SysIAsyncResult asyncResult )
		{
			return this.EndExecuteStatQuery( asyncResult );
		}

		private SysTimeSpan m_queryRequestInterval = SysTimeSpan.Zero;
		/// <summary>
		/// A fresh default configuration is created for each provider instance, so instances do not
		/// share one configuration object.
		/// </summary>
		private BufferConfiguration m_bufferConfiguration = new DynamicBufferConfiguration();
	}
}
