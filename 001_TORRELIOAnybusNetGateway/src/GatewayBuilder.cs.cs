using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net;
using TORRELIO.Common;
using postit.gateway;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides methods for creating gateways.
    /// </summary>
    /// <seealso cref="GatewayBuilder"/>
    public class GatewayBuilder
    {
        /// <summary>
        /// Starts null only until the constructor sets it, and the setter rejects null, so it is
        /// never null once construction is done.
        /// </summary>
        private IPAddress gatewayAddress;
        /// <summary>
        /// Each entry is one message channel, kept in the order AddMessageChannel was called.
        /// Duplicate channels are not merged.
        /// </summary>
        private readonly List<Tuple<SendMessageCollection, ReceiveMessageCollection>> listOfChannelMessages;

        /// <summary>
        /// Gets or sets the connection port.
        /// </summary>
        /// <value>
        /// The remote port used for the command channel.
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultGatewayCommandChannelRemotePort"/>.
        /// </remarks>
        public int ConnectionPort { get; set; }

        /// <summary>
        /// Gets or sets the remote message port.
        /// </summary>
        /// <value>
        /// The remote port used for the message channel.
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultAbccMessageChannelRemotePort"/>.
        /// </remarks>
        public int MessagePort { get; set; }

        /// <summary>
        /// Gets or sets the remote data port.
        /// </summary>
        /// <value>
        /// The remote port used for the data channel.
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultAbccProcessDataChannelRemotePort"/>.
        /// </remarks>
        public int RemoteDataPort { get; set; }

        /// <summary>
        /// Gets or sets the local data port.
        /// </summary>
        /// <value>
        /// The local port used for the data channel.
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultAbccProcessDataChannelLocalPort"/>.
        /// </remarks>
        public int LocalDataPort { get; set; }

        /// <summary>
        /// Exposed for the gateway to read the channels. AsEnumerable keeps the static type
        /// read-only, but it hands back the same list, so a caller that casts it back can still
        /// change it.
        /// </summary>
        internal IEnumerable<Tuple<SendMessageCollection, ReceiveMessageCollection>> ChannelMessages
        {
            // The sequence is read live, so a channel added after this call still shows up when
            // the result is enumerated.
            get { return listOfChannelMessages.AsEnumerable(); }
        }

        /// <summary>
        /// Gets or sets the interval of gateway heartbeat.
        /// </summary>
        /// <value>
        /// The number of milliseconds in the gateway heartbeat.
        /// </value>
        public int HeartbeatInterval { get; set; }

        /// <summary>
        /// Gets or sets the gateway heartbeat timeout.
        /// </summary>
        /// <value>
        /// The gateway heartbeat timeout.
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultGatewayHeartbeatTimeout"/>.
        /// </remarks>
        public int GatewayHeartbeatTimeout { get; set; }

        /// <summary>
        /// Gets or sets the data send interval.
        /// </summary>
        /// <value>
        /// The send process data interval (in milliseconds).
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultAbccSendProcessDataInterval"/>.
        /// </remarks>
        public int DataSendInterval { get; set; }

        /// <summary>
        /// Gets or sets the data receive interval.
        /// </summary>
        /// <value>
        /// The receive process data interval (in cycles).
        /// </value>
        /// <remarks>
        /// The default value is <see cref="Foundation.RemoteAbccIODataInstance.DefaultTriggerCondition"/>.
        /// </remarks>
        public byte DataReceiveInterval { get; set; }

        /// <summary>
        /// Gets or sets the message acknowledgment timeout.
        /// </summary>
        /// <value>
        /// The acyclic message acknowledgment timeout (in milliseconds).
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultMessageAcknowledgmentTimeout"/>.
        /// </remarks>
        public int MessageAcknowledgmentTimeout { get; set; }

        /// <summary>
        /// Gets or sets the alive acknowledgment timeout.
        /// </summary>
        /// <value>
        /// The alive acknowledgment timeout (in milliseconds).
        /// </value>
        /// <remarks>
        /// The default value is <see cref="AbccGatewayBuilder.DefaultAliveAcknowledgmentTimeout"/>.
        /// </remarks>
        public int AliveAcknowledgmentTimeout { get; set; }

        /// <summary>
        /// Gets or sets the address of the Anybus networking module.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// This property is being set to <c>null</c>.
        /// </exception>
        public IPAddress GatewayAddress
        {
            get { return gatewayAddress; }
            // Setting null throws ArgumentNullException, so ToGateway never sees a missing
            // address.
            set
            {
                Contract.Requires<ArgumentNullException>(value != null);
                gatewayAddress = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GatewayBuilder"/> class.
        /// </summary>
        /// <param name="gatewayAddress">
        /// The address of the Anybus networking module.
        /// </param>
        /// <param name="disableLogging">
        /// If set to <c>true</c>, nothing will be logged using the event logging mechanism provided by
        /// the <see cref="EventLogger"/> class. By default, events are logged.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="gatewayAddress"/> is <c>null</c>.
        /// </exception>
        public GatewayBuilder(IPAddress gatewayAddress, bool disableLogging = false)
        {
            // Checked before anything else so a null address fails before logging starts or any
            // defaults are set.
            Contract.Requires<ArgumentNullException>(gatewayAddress != null);

            // Assigned through the property, so the setter's null check runs again.
            GatewayAddress = gatewayAddress;

            // The list is created before any channel can be added. An empty list means a gateway
            // with no message channels.
            listOfChannelMessages = new List<Tuple<SendMessageCollection, ReceiveMessageCollection>>();

            // Every port, timeout and interval gets its default here, so callers only need to set
            // the values they want to change.
            ConnectionPort = AbccGatewayBuilder.DefaultGatewayCommandChannelRemotePort;
            MessagePort = AbccGatewayBuilder.DefaultAbccMessageChannelRemotePort;
            RemoteDataPort = AbccGatewayBuilder.DefaultAbccProcessDataChannelRemotePort;
            LocalDataPort = AbccGatewayBuilder.DefaultAbccProcessDataChannelLocalPort;
            HeartbeatInterval = AbccGatewayBuilder.DefaultHeartbeatInterval;
            GatewayHeartbeatTimeout = AbccGatewayBuilder.DefaultGatewayHeartbeatTimeout;
            DataSendInterval = AbccGatewayBuilder.DefaultAbccSendProcessDataInterval;
            // This is a byte counted in cycles, not milliseconds like the other intervals, so its
            // default comes from a different type.
            DataReceiveInterval = Foundation.RemoteAbccIODataInstance.DefaultTriggerCondition;
            MessageAcknowledgmentTimeout = AbccGatewayBuilder.DefaultMessageAcknowledgmentTimeout;
            AliveAcknowledgmentTimeout = AbccGatewayBuilder.DefaultAliveAcknowledgmentTimeout;

            // ReSharper disable once InvertIf
            if (!disableLogging)
            {
                // Logging starts when the builder is made, not when the gateway is started, so
                // building with logging on has a side effect even if ToGateway is never called.
                EventLogger.StartLogging();
            }
        }

        /// <summary>
        /// Adds a message channel with the specified messages.
        /// </summary>
        /// <param name="sendMessages">
        /// A collection of messages that can be sent.
        /// </param>
        /// <param name="receiveMessages">
        /// A collection of messages that can be received.
        /// </param>
        /// <remarks>
        /// This method can be called more than once, in order to add multiple message channels.
        /// </remarks>
        public void AddMessageChannel(SendMessageCollection sendMessages, ReceiveMessageCollection receiveMessages)
        {
            // Either collection may be an empty collection or null; nothing is checked here, so
            // any checking is left to the gateway.
            listOfChannelMessages.Add(Tuple.Create(sendMessages, receiveMessages));
        }

        /// <summary>
        /// Returns a gateway that uses the currently configured settings.
        /// </summary>
        /// <returns>
        /// A gateway. The gateway has not been started.
        /// </returns>
        /// <remarks>
        /// Use <see cref="IGateway.Start"/> to start the gateway.
        /// </remarks>
        public IGateway ToGateway()
        {
            // The gateway gets the builder itself, not a snapshot, so whether later changes to the
            // builder reach an existing gateway depends on Gateway's constructor.
            return new Gateway(this);
        }
    }
}
