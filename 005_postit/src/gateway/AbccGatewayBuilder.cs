using postit.enums;
using System;
using System.Net;

namespace postit.gateway
{
  /// <summary>
  /// Provides methods for building an instance of the <see cref="AbccGateway"/>.
  /// </summary>
  public class AbccGatewayBuilder
  {
    /// <summary>
    /// The default local address.
    /// </summary>
    public static readonly IPAddress DefaultLocalAddress = IPAddress.Any;

    /// <summary>
    /// The default gateway command channel remote port.
    /// </summary>
    public static readonly int DefaultGatewayCommandChannelRemotePort = 2000;

    /// <summary>
    /// The default ABCC message remote port.
    /// </summary>
    public static readonly int DefaultAbccMessageChannelRemotePort = 2001;

    /// <summary>
    /// The default ABCC Process Data local port.
    /// </summary>
    public static readonly int DefaultAbccProcessDataChannelLocalPort = 2002;

    /// <summary>
    /// The default ABCC Process Data remote port.
    /// </summary>
    public static readonly int DefaultAbccProcessDataChannelRemotePort = 2002;

    /// <summary>
    /// The default message response timeout.
    /// </summary>
    public static readonly int DefaultMessageAcknowledgmentTimeout = 10000;

    /// <summary>
    /// The default Alive acknowledgment timeout.
    /// </summary>
    public static readonly int DefaultAliveAcknowledgmentTimeout = 10000;

    /// <summary>
    /// The default Heartbeat interval.
    /// </summary>
    public static readonly int DefaultHeartbeatInterval = 10000;

    /// <summary>
    /// The default gateway Heartbeat timeout.
    /// </summary>
    public static readonly int DefaultGatewayHeartbeatTimeout = 20000;

    /// <summary>
    /// The default interval in which ABCC process data will be sent.
    /// </summary>
    public static readonly int DefaultAbccSendProcessDataInterval = 1000;

    /// <summary>
    /// Gets or sets the local address to which the local UDP sockets will be bound to.
    /// </summary>
    public IPAddress LocalAddress { get; set; }

    /// <summary>
    /// Gets or sets the remote address.
    /// </summary>
    public IPAddress RemoteAddress { get; set; }

    /// <summary>
    /// Gets or sets the gateway command channel remote port.
    /// </summary>
    public int GatewayCommandChannelRemotePort { get; set; }

    /// <summary>
    /// Gets or sets the ABCC message channel remote port.
    /// </summary>
    public int AbccMessageChannelRemotePort { get; set; }

    /// <summary>
    /// Gets or sets the ABCC process data channel local port.
    /// </summary>
    public int AbccProcessDataChannelLocalPort { get; set; }

    /// <summary>
    /// Gets or sets the ABCC process data channel remote port.
    /// </summary>
    public int AbccProcessDataChannelRemotePort { get; set; }

    /// <summary>
    /// Gets or sets the message end-to-end acknowledgment timeout in milliseconds, where zero (0) indicates that that an
    /// end-to-end acknowledgment is not required.
    /// </summary>
    public int MessageResponseTimeout { get; set; }

    /// <summary>
    /// Gets or sets the timeout in milliseconds in which an acknowledgment from the gateway is expected to arrive to
    /// an Alive message, where zero (0) indicates that an acknowledgment is
    /// not required.
    /// </summary>
    public int AliveAcknowledgmentTimeout { get; set; }

    /// <summary>
    /// Gets or sets the heartbeat interval (in milliseconds), where zero (0) indicates that that no Heartbeat messages
    /// should be sent.
    /// </summary>
    public int HeartbeatInterval { get; set; }

    /// <summary>
    /// Gets or sets the Heartbeat timeout (in milliseconds), where zero (0) indicates that that the gateway
    /// heartbeat timeout should never expire.
    /// </summary>
    public int GatewayHeartbeatTimeout { get; set; }

    /// <summary>
    /// Gets or sets the interval (in milliseconds) in which the ABCC process data will be sent.
    /// </summary>
    public int AbccSendProcessDataInterval { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AbccGatewayBuilder"/> class.
    /// </summary>
    public AbccGatewayBuilder()
    {
      // Most settings get a default here, but RemoteAddress has none, so it must be set before
      // Build or the precondition there fails.
      LocalAddress = DefaultLocalAddress;
      GatewayCommandChannelRemotePort = DefaultGatewayCommandChannelRemotePort;
      AbccMessageChannelRemotePort = DefaultAbccMessageChannelRemotePort;
      // Local and remote process data ports both default to 2002. The local port is bound on
      // LocalAddress, which defaults to IPAddress.Any, meaning all local interfaces.
      AbccProcessDataChannelLocalPort = DefaultAbccProcessDataChannelLocalPort;
      AbccProcessDataChannelRemotePort = DefaultAbccProcessDataChannelRemotePort;
      MessageResponseTimeout = DefaultMessageAcknowledgmentTimeout;
      AliveAcknowledgmentTimeout = DefaultAliveAcknowledgmentTimeout;
      // With the defaults a heartbeat goes out every 10000 ms while the gateway heartbeat timeout
      // is 20000 ms, so two intervals pass before it expires.
      HeartbeatInterval = DefaultHeartbeatInterval;
      GatewayHeartbeatTimeout = DefaultGatewayHeartbeatTimeout;
      // Process data is sent every 1000 ms by default, ten times per heartbeat interval.
      AbccSendProcessDataInterval = DefaultAbccSendProcessDataInterval;
    }

    /// <summary>
    /// Builds the gateway instance.
    /// </summary>
    /// <returns>An instance of type <see cref="AbccGateway"/>.</returns>
    /// <exception cref="InvalidOperationException">If any exception on possible erronous configuration happens.</exception>
    public AbccGateway Build()
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<InvalidOperationException>(LocalAddress != null, "The local address must be specified.");
      // A RemoteAddress left null fails here with InvalidOperationException rather than later at
      // socket setup.
      System.Diagnostics.Contracts.Contract.Requires<InvalidOperationException>(RemoteAddress != null, "The remote address must be specified.");
      // IPEndPoint.MinPort is 0 and MaxPort is 65535, and both bounds are inclusive, so port 0
      // passes this check.
      System.Diagnostics.Contracts.Contract.Requires<InvalidOperationException>(GatewayCommandChannelRemotePort >= IPEndPoint.MinPort && GatewayCommandChannelRemotePort <= IPEndPoint.MaxPort, "The gateway command remote port has an invalid value.");
      System.Diagnostics.Contracts.Contract.Requires<InvalidOperationException>(AbccMessageChannelRemotePort >= IPEndPoint.MinPort && AbccMessageChannelRemotePort <= IPEndPoint.MaxPort, "The ABCC message remote port has an invalid value.");
      System.Diagnostics.Contracts.Contract.Requires<InvalidOperationException>(AbccProcessDataChannelLocalPort >= IPEndPoint.MinPort && AbccProcessDataChannelLocalPort <= IPEndPoint.MaxPort, "The ABCC process data local port has an invalid value.");
      System.Diagnostics.Contracts.Contract.Requires<InvalidOperationException>(AbccProcessDataChannelRemotePort >= IPEndPoint.MinPort && AbccProcessDataChannelRemotePort <= IPEndPoint.MaxPort, "The ABCC process data remote port has an invalid value.");
      // Zero is allowed and means no end-to-end acknowledgment is required. Only negative values
      // are rejected.
      System.Diagnostics.Contracts.Contract.Requires<InvalidOperationException>(MessageResponseTimeout >= 0, "The message response timeout may not be negative.");

      // The gateway receives the builder itself, and the checks above are the only validation done
      // in this method.
      return new AbccGateway(this);
    }
  }
}
