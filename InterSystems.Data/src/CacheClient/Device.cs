/*
 * Opens and owns the TCP link to the server for one connection, and can wrap that link in TLS. The
 * first constructor picks an endpoint, connects, and negotiates TLS when the Server security level
 * is set; the second adopts a socket that is already connected. Both constructors end by calling
 * configureLogin, which applies the connection's socket settings; configurePoolConn reapplies them
 * later with a different timeout setting. Callers read and write through GetStream, so encryption
 * is invisible to them. The owning connection is held only weakly.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;
using System.Security.Authentication;
using System.Collections;

namespace InterSystems.Data.CacheClient {

  /// <summary>
  /// This class represents a network communications device. Currently, a device is simply
  /// a Socket, but in the future may be expanded to include non-socket based transports.
  /// </summary>
  internal sealed class Device {

    /// <summary>
    /// Passed to the SslStream in the constructor; any reported policy error makes
    /// AuthenticateAsClient throw an AuthenticationException, which the constructor handles by
    /// closing the socket and rethrowing.
    /// </summary>
    public static bool ValidateServerCertificate(object sender, 
				X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
  {
		// Accept the server certificate only when the chain and the host name are valid
		return sslPolicyErrors == SslPolicyErrors.None;
  }

    /// <summary>
    /// Holds the remote and local endpoints; the constructors overwrite the remote endpoint with
    /// the one actually reached.
    /// </summary>
    ConnectionInformation connectionInfo;
    ConnectionParameters connectionParams = null;
    bool markedToClose;
    bool needsReset;
    TcpClient socket;
    /// <summary>
    /// Whole seconds since system start (Environment.TickCount / 1000), taken at construction;
    /// hasElapsed measures from here.
    /// </summary>
    int startTime;
    /// <summary>
    /// Weak link back to the owning connection, so the device alone does not keep it alive; both
    /// constructors set it through WeakConnection.
    /// </summary>
    System.WeakReference weakConn = null;
    static Hashtable certificateErrors = new Hashtable();
    /// <summary>
    /// Null unless the Server security level was requested; GetStream prefers it over the raw
    /// socket stream when it is set.
    /// </summary>
    SslStream sslStream = null;

    /// <summary>
    /// Create a new Device that allows communications with the server based on the provided host name.
    /// </summary>
    /// <param name="ipEndPoint">The IPEndPoint where the server is running a captive CSP application.</param>
    /// <param name="conn">The connection associated with this device.</param>
    internal Device(IPEndPoint ipEndPoint, CacheADOConnection conn) 
    {
      connectionInfo = new ConnectionInformation();
      connectionParams = conn.ConnectionParams;
      WeakConnection = conn;

      if (ipEndPoint == null) 
      {
        IPAddress adr = null;
        IPAddress.TryParse(connectionParams.host, out adr);

        if (adr != null) 
         {
          connectionInfo.ipEndPoint = new  IPEndPoint(adr, connectionParams.port);
         }
      } 
      else 
      {
        connectionInfo.ipEndPoint = ipEndPoint;
      }
      // Only the None and Server levels are handled here; both choose the endpoint the same way,
      // and Server additionally negotiates TLS on the connected socket.
      if (connectionParams.securityLevel == (int)CacheSSLSecurityLevel.None) 
      {
        if (connectionInfo.ipEndPoint != null) 
        {

          // if we received an ipendpoint
          // try to connect with that ipendpoint
          // first. if that doesn't work, then
          // try to connect with the information
          // the user provided in the connection strings
          try 
          {
            socket = new TcpClient();
            socket.Connect(connectionInfo.ipEndPoint);
          } 
          catch 
          {
            // The fallback is not guarded, so if host and port are also unreachable the
            // constructor throws; on success the endpoint really reached replaces the one that
            // failed.
            socket = new TcpClient(connectionParams.host, connectionParams.port);
            // change the ipendpoint to the one we actually connected with

            connectionInfo.ipEndPoint = (IPEndPoint) socket.Client.RemoteEndPoint;
          }
         
        } 
        else 
        {
          // Connects by host name and port, then records the resolved remote endpoint.
          socket = new TcpClient(connectionParams.host, connectionParams.port);
          // change the ipendpoint to the one we actually connected with
          connectionInfo.ipEndPoint = (IPEndPoint) socket.Client.RemoteEndPoint;

        }

      } 
      else if (connectionParams.securityLevel == (int)CacheSSLSecurityLevel.Server) 
      {
        if (connectionInfo.ipEndPoint != null) 
        {

          // if we received an ipendpoint
          // try to connect with that ipendpoint
          // first. if that doesn't work, then
          // try to connect with the information
          // the user provided in the connection strings
          try 
          {
            socket = new TcpClient();
            socket.Connect(connectionInfo.ipEndPoint);
          } 
          catch 
          {
            // Same fallback as the unencrypted path: connect by host and port, and keep the
            // endpoint actually reached.
            socket = new TcpClient(connectionParams.host, connectionParams.port);
            // change the ipendpoint to the one we actually connected with
            connectionInfo.ipEndPoint = (IPEndPoint) socket.Client.RemoteEndPoint;
          }
        } 
        else 
        {
          socket = new TcpClient(connectionParams.host, connectionParams.port);

          // change the ipendpoint to the one we actually connected with
          connectionInfo.ipEndPoint = (IPEndPoint) socket.Client.RemoteEndPoint;
        }
        
        // Create a ssl stream from the network stream, 		
			  sslStream = new SslStream(socket.GetStream(), false,
			               new RemoteCertificateValidationCallback(ValidateServerCertificate), null);

		    // Try to catch an AuthenticationException if one occurs
			  try 
			  {
          // Place the client certificate in
          X509Store store;
          // Candidates come from the current user's personal store, filtered by the given
          // application policy; validOnly keeps only certificates whose chain validates. An empty
          // collection still lets the handshake run, just without a client certificate.
          store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
          store.Open(OpenFlags.ReadOnly);
          X509CertificateCollection certificates = store.Certificates.Find(X509FindType.FindByApplicationPolicy,
              "1.3.6.1.5.5.7.3.2", validOnly: true);

          // Logging records only the first matching certificate, or that none matched.
          if (ConnectionParams.logFile != null) 
          {
            if (certificates.Count > 0) 
            {
              ConnectionParams.logFile.logApi("1st Client Certificate: " +
                  certificates[0].ToString());
            } 
            else
              ConnectionParams.logFile.logApi("No Client Certificate! ");
          }

          // The server certificate is checked against the host name from the connection string
				  sslStream.AuthenticateAsClient(connectionParams.host, certificates,
				                        SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12,
				                        false);

          store.Close();
			  } 
			  catch (AuthenticationException e) 
			  {
			    // A failed handshake is written to the console, the socket is closed, and the
			    // original exception is rethrown to the caller.
			    Console.WriteLine("Exception: {0}", e.Message);
          if (e.InnerException != null) 
          {
            Console.WriteLine("Inner exception: {0}", e.InnerException.Message);
          }
          
			    Console.WriteLine("Authentication failed - closing the connection.");
				  socket.Close();
          throw;
			  }

		    // Authentication returned, nothing else requred of the stream object, it is astransparent
		    // to the users as possible.
      }

      // Both connect paths leave socket connected at this point, so the local endpoint is read
      // from it.
      connectionInfo.ipLocalEndPoint = (IPEndPoint) socket.Client.LocalEndPoint;
      startTime = Environment.TickCount / 1000;
      // configureLogin must run after socket exists, because it sets options directly on it.
      configureLogin();
    }

    /// <summary>
    /// Create a new Device that allows communications with the server based on the provided TcpClient
    /// which is connected to an CacheObject host.
    /// </summary>
    /// <param name="sock">The connected socket for communications with an object host</param>
    internal Device(CacheADOConnection conn, TcpClient sock) 
    {
      connectionInfo = new ConnectionInformation();
      // The socket is already connected, so the endpoints are copied from it and no TLS is
      // negotiated; GetStream then returns the raw network stream.
      connectionInfo.ipEndPoint = (IPEndPoint) sock.Client.RemoteEndPoint;
      connectionInfo.ipLocalEndPoint = (IPEndPoint) sock.Client.LocalEndPoint;
      connectionParams = conn.ConnectionParams;
      WeakConnection = conn;
      socket = sock;
      startTime = Environment.TickCount / 1000;
      configureLogin();
    }

    /// <summary>
    /// After this call connectionParams is null, so configureLogin and configurePoolConn do
    /// nothing.
    /// </summary>
    internal void Close() 
    {
      socket.Close();
      connectionParams = null;
    }

    /// <summary>
    /// Applies no-delay, the send and receive buffer sizes, the connection timeout as receive
    /// timeout, and TCP keep-alive; any failure is rethrown as a CacheException that carries the
    /// original exception.
    /// </summary>
    internal void configureLogin() 
    {
      try 
      {
        if (connectionParams != null)
        {
          socket.NoDelay = connectionParams.tcpNoDelay;
          socket.SendBufferSize = connectionParams.soSndBuf;
          socket.ReceiveBufferSize = connectionParams.soRcvBuf;
          // Goes through the ReceiveTimeout property, which takes seconds and stores milliseconds
          // on the socket.
          ReceiveTimeout = connectionParams.connectionTimeout;
          socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
        }
      } 
      catch (Exception e) 
      {
        throw new CacheException(new CacheError("Bad socket option: "+ e.Message, "08S01", 461), WeakConnection, e); 
      }
    }

    /// <summary>
    /// Same settings as configureLogin, except that the receive timeout comes from receiveTimeout
    /// and keep-alive is not touched, so an earlier keep-alive setting stays in force.
    /// </summary>
    internal void configurePoolConn() 
    {
      try 
      {
        if (connectionParams != null) 
        {
          socket.NoDelay = connectionParams.tcpNoDelay;
          socket.SendBufferSize = connectionParams.soSndBuf;
          socket.ReceiveBufferSize = connectionParams.soRcvBuf;
          ReceiveTimeout = connectionParams.receiveTimeout;
        }
      } 
      catch (Exception e) 
      {
        throw new CacheException(new CacheError("Bad socket option: " + e.Message, "08S01", 461), WeakConnection, e); 
      }
    }

    internal SslStream GetSSLStream ()
    {
      return sslStream;
    }

    /// <summary>
    /// inputStream and outputStream both come through here, so every read and write is encrypted
    /// once sslStream exists; otherwise each call asks the TcpClient for its network stream.
    /// </summary>
    internal Stream GetStream () 
    {
      if (sslStream != null) 
      {
        return sslStream;
      } 
      else
        return socket.GetStream();

    }

    /// <summary>
    /// Compares whole seconds since construction against time. Example: startTime 100, now 161,
    /// time 60 gives 61 &gt; 60, so true; exact equality gives false.
    /// </summary>
    internal bool hasElapsed (int time) 
    {
      return Environment.TickCount/1000 - startTime > time;
    }

    internal string GetLicenseIP
    {
      get { return LicenseId.GetLicenseId(socket.Client); }
    }

    /// <summary>
    /// Socket.Connected reflects the outcome of the last send or receive, not a fresh probe of the
    /// link.
    /// </summary>
    internal bool active 
    {
      get 
      {
        return socket.Client.Connected;
      }
    }

    internal ConnectionInformation ConnectionInfo 
    {
      get 
      {
        return connectionInfo;
      }
      set 
      {
        connectionInfo = value;
      }
    }

    internal ConnectionParameters ConnectionParams 
    {
      get 
      {
        return connectionParams;
      }
      set 
      {
        connectionParams = value;
      }
    }

    internal Stream inputStream 
    {
      get 
      {
        return GetStream();
      }
    }

    internal bool MarkedToClose 
    {
      get 
      {
        return markedToClose;
      }
      set 
      {
        markedToClose = value;
      }
    }

    internal Stream outputStream 
    {
      get 
      {
        return GetStream();
      }
    }

    internal bool NeedsReset 
    {
      get 
      {
        return needsReset;
      }
      set 
      {
        needsReset = value;
      }
    }

    /// <summary>
    /// Gets the current receive timeout of the underlying socket.
    /// </summary>
    internal int ReceiveTimeout 
    {
      // The socket holds milliseconds and this property works in seconds. Example: setting 30
      // stores 30000, and a socket value of 1500 reads back as 1 because of integer division.
      get 
      {
        return socket.ReceiveTimeout/1000;
      }
      set 
      {
        socket.ReceiveTimeout = value*1000;
      }
    }

    internal int StartTime 
    {
      get 
      {
        return startTime;
      }
    }

    internal CacheADOConnection WeakConnection 
    {
      get 
      {
        // Returns null once the connection has been collected, so callers must allow for a null
        // result.
        return (CacheADOConnection) weakConn.Target;
      }
      set 
      {
        // Each set creates a new weak reference rather than retargeting the old one.
        weakConn = new WeakReference(value);
      }
    }
  }
}
