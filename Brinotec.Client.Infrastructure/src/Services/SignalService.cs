/*
 * Keeps one SignalR hub connection over long polling and watches its health. StartConnectionAsync
 * tears down any previous connection, builds proxies for PingHub plus the requested hubs, starts
 * the connection, attaches the handlers and starts a 15-second timer. Each timer tick restarts a
 * disconnected connection or pings PingHub, and a failed ping forces a stop and restart. State
 * changes are republished through the event aggregator. A LockViewDisabledEvent restarts a
 * disconnected connection. ReStartConnectionAsync and the timer callback use the connection
 * without a null check, so StartConnectionAsync must have run before them.
 */
namespace Brinotec.Client.Infrastructure.Services
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Microsoft.AspNet.SignalR.Client;
	using Microsoft.AspNet.SignalR.Client.Transports;
	using Microsoft.Practices.Prism.Events;
	using Brinotec.Client.Infrastructure.Events;
	using Brinotec.Client.Infrastructure.Extensions;
	using NLog;


	[Export(typeof(ISignalService))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class SignalService : ISignalService, IDisposable, IPartImportsSatisfiedNotification
	{
		private readonly Logger logger;

		/// <summary>
		/// Holds the hub proxies keyed by hub name. CreateProxies rebuilds it on each start, and it
		/// always holds PingHub besides the requested hubs.
		/// </summary>
		private readonly Dictionary<string, IHubProxy> dictionary = new Dictionary<string, IHubProxy>();

		[Import]
		public IEventAggregator EventAggregator { get; set; }

		/// <summary>
		/// AllowDefault lets composition leave this null. StartConnectionAsync reads the base URI
		/// and the cookie container from whatever value is current when it runs.
		/// </summary>
		[Import(AllowDefault = true, AllowRecomposition = true)]
		public ApplicationContext AppContext { get; set; }

		/// <summary>
		/// Fires CheckConnectivity. It is paused with Change(-1, -1) while a forced restart is in
		/// progress.
		/// </summary>
		private Timer timer;
		/// <summary>
		/// Stays null until the first StartConnectionAsync, and each later start replaces it.
		/// </summary>
		private HubConnection connection;
	
		public SignalService()
		{
			this.logger = LogManager.GetCurrentClassLogger();
		}

		public void OnLockViewDisabledEvent(LockViewDisabledEvent args)
		{
			// Before the first StartConnectionAsync there is nothing to restart.
			if (this.connection == null)
			{
				return;
			}

			if (this.connection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
			{
				// Runs the restart off the publishing thread and does not wait for it.
				Task.Factory.StartNew(() => this.ReStartConnectionAsync(null));
			}
		}

		/// <summary>
		/// Called when connection is disconnected from server.
		/// </summary>
		public async Task ReStartConnectionAsync(IEnumerable<string> hubs)
		{
			// Stops and starts the same connection object, so the proxies and handlers set up in
			// StartConnectionAsync stay attached.
			connection.Stop();
			await connection.Start(new LongPollingTransport());
		}

		public async Task StartConnectionAsync(IEnumerable<string> hubs)
		{
			if (this.timer != null)
			{
				this.timer.Dispose();
			}

			// Detaches the old handlers and disposes the previous connection before the field is
			// replaced, so repeated starts leave no stale handlers firing.
			this.Dispose();
			this.connection = new HubConnection(this.AppContext.BaseUri.ToString());
			this.connection.CookieContainer = AppContext.Cookie;

			// Proxies are created here because the SignalR client only allows creating hub proxies
			// while the connection is disconnected.
			this.CreateProxies(hubs);
			await connection.Start(new LongPollingTransport());		

			// The handlers are attached only after Start completes, so transitions during this
			// first start, including the first Connected, are neither logged nor published.
			this.connection.Error += this.ConnectionError;
			this.connection.Received += this.DataRecieved;
			this.connection.StateChanged += this.ConnectionStateChanged;
			this.connection.Reconnected += this.ConnectionReconnected;
			this.connection.Reconnecting += this.ConnectionReconnecting;
			this.connection.ConnectionSlow += this.ConnectionSlow;
			this.connection.Closed += this.ConnectionClosed;

			// The first tick comes 15000 ms after start, and later ticks follow every 15000 ms.
			this.timer = new Timer(CheckConnectivity, this, 15000, 15000);
		}

		private void CheckConnectivity(object context)
		{
			if (this.connection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
			{
				// This start is not awaited, so the ping branch below runs only if the state
				// already reads Connected.
				this.connection.Start(new LongPollingTransport());
			}
			
			if (this.connection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
			{
				// PingHub is always present because CreateProxies adds it before the requested
				// hubs.
				GetProxy("PingHub").Invoke("Ping").ContinueWith(x =>
				{
					if (!x.IsCompleted || x.IsFaulted || x.IsCanceled || x.Exception != null)
					{
						// Stops ticks from overlapping the restart. The continuation resumes the
						// timer at once, then every 15 s, whether or not Start succeeded.
						this.timer.Change(-1, -1);
						this.connection.Stop();
						this.connection.Start(new LongPollingTransport()).ContinueWith(t => this.timer.Change(0, 15000));
					}
				});
			}
		}

		private void CreateProxies(IEnumerable<string> hubs)
		{
			// A null hubs throws at the foreach. A duplicate name, or "PingHub" in hubs, makes
			// Dictionary.Add throw ArgumentException.
			dictionary.Clear();
			CreateProxy("PingHub");

			foreach (var item in hubs)
			{
				CreateProxy(item);
			}
		}

		private void CreateProxy(string hubName)
		{
			var proxy = connection.CreateHubProxy(hubName);
			dictionary.Add(hubName, proxy);
		}

		/// <summary>
		/// Returns null for an unknown hub name rather than throwing.
		/// </summary>
		public IHubProxy GetProxy(string hubName)
		{
			if (this.dictionary.ContainsKey(hubName))
			{
				return this.dictionary[hubName];
			}

			return null;
		}

		private void ConnectionClosed()
		{

		}

		private void ConnectionSlow()
		{
			this.logger.Info("SignalR Connection Slow Fired");
		}

		private void ConnectionError(Exception obj)
		{
		}

		private void ConnectionReconnecting()
		{
			this.logger.Info("SignalR Connection reconnecting, Connection Id={0}", this.connection.ConnectionId);
		}

		private void ConnectionReconnected()
		{
			this.logger.Info("SignalR Connection reconnected, Connection Id={0}", this.connection.ConnectionId);
		}

		private void DataRecieved(string obj)
		{
			this.logger.Info("Signal received, Connection Id, Connection Id={0}, value={1}", this.connection.ConnectionId, obj);
		}

		private void ConnectionStateChanged(StateChange obj)
		{
			this.logger.Info("SignalR Connection state changed, Connection Id={0}, old state: {1}, new state: {2}", this.connection.ConnectionId, obj.OldState, obj.NewState);

			// Subscribers see Reconnecting reported as ConnectionSlow, and a transition to
			// Connecting publishes nothing.
			if (obj.NewState == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
			{
				this.EventAggregator.Publish(new SignalConnectionStateChangedEvent(SignalConnectionState.Disconnected, SignalConnectionState.Connected));
			}

			if (obj.NewState == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
			{
				this.EventAggregator.Publish(new SignalConnectionStateChangedEvent(SignalConnectionState.Connected, SignalConnectionState.Disconnected));
			}

			if (obj.NewState == Microsoft.AspNet.SignalR.Client.ConnectionState.Reconnecting)
			{
				this.EventAggregator.Publish(new SignalConnectionStateChangedEvent(SignalConnectionState.ConnectionSlow,SignalConnectionState.Connected));
			}
		}

		public void Dispose()
		{
			this.logger.Info("SignalR Connection teardown");

			if (this.connection != null)
			{
				this.connection.Error -= this.ConnectionError;
				this.connection.Received -= this.DataRecieved;
				this.connection.StateChanged -= this.ConnectionStateChanged;
				this.connection.Reconnected -= this.ConnectionReconnected;
				this.connection.Reconnecting -= this.ConnectionReconnecting;
				this.connection.ConnectionSlow -= this.ConnectionSlow;

				// The field keeps its reference after disposal, and the timer is not touched here.
				// StartConnectionAsync handles both right after calling this.
				this.connection.Dispose();
			}
		}

		public void OnImportsSatisfied()
		{
			// MEF calls this after the imports are set, so EventAggregator is assigned by now.
			this.EventAggregator.Subscribe<LockViewDisabledEvent>(this.OnLockViewDisabledEvent);
		}
	}
}
