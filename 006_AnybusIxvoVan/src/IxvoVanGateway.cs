using TORRELIO.AnybusNetGateway;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Anybus.IxvoVan {
    /// <summary>
    /// Gateway wrapper for the 'IxvoVan.json' configuration file.
    /// </summary>
    [GeneratedGatewayWrapper]
    public class IxvoVanGateway : IDisposable {
        /// <summary>
        /// Initializes a new instance of the <see cref="IxvoVanGateway" /> class.
        /// </summary>
        /// <param name="gatewayAddress">The gateway to which to connect.</param>
        /// <param name="gatewayConnectionPort">The connection TCP port.</param>
        /// <param name="localDataPort">The local Data UDP port.</param>
        /// <exception cref="System.ArgumentNullException">gatewayAddress</exception>
        public IxvoVanGateway(IPAddress gatewayAddress, int gatewayConnectionPort, int localDataPort) {
            if (gatewayAddress == null) {
                throw new ArgumentNullException("gatewayAddress");
            }

            // The builder holds all configuration. The property setters below change only the
            // builder, so new values apply from the next gateway built, including on each
            // reconnect.
            this.gatewayBuilder = new GatewayBuilder(gatewayAddress, false);

            this.gatewayBuilder.ConnectionPort = gatewayConnectionPort;
            this.gatewayBuilder.MessagePort = DefaultMessageTcpPort;
            this.gatewayBuilder.RemoteDataPort = DefaultDataUdpRemotePort;
            this.gatewayBuilder.LocalDataPort = localDataPort;
            this.gatewayBuilder.HeartbeatInterval = DefaultHeartbeatInterval;
            this.gatewayBuilder.GatewayHeartbeatTimeout = DefaultGatewayHeartbeatTimeout;
            this.gatewayBuilder.DataSendInterval = DefaultDataSendIntervalMS;

            this.MessageChannel = new MessageChannelType();
            // The channel definitions must be registered before any gateway is built, since
            // CreateGateway reads channel 0.
            this.gatewayBuilder.AddMessageChannel(MessageChannelType.GetSendMessages(), MessageChannelType.GetReceiveMessages());

            this.Name = string.Format("{0}:{1}", gatewayAddress, gatewayConnectionPort);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="IxvoVanGateway" /> class.
        /// </summary>
        ~IxvoVanGateway() {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the message channel 'MessageChannel' (an instance of the
        /// <see cref="MessageChannelType"/> class), containing all message definitions in the
        /// channel and the corresponding event handlers.
        /// </summary>
        public MessageChannelType MessageChannel { get; private set; }

        /// <summary>
        /// Gets or sets the name of this wrapper. If this name is not set by the caller, it
        /// defaults to a value matching the "gateway address:port" to which this instance
        /// connects.
        /// </summary>
        /// <value>
        /// The name of this wrapper.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the connection TCP port.
        /// See <see cref="GatewayBuilder.ConnectionPort"/> for more information.
        /// </summary>
        /// <value>
        /// The connection TCP port.
        /// </value>
        public int ConnectionPort {
            get { return this.gatewayBuilder.ConnectionPort; }
        }

        /// <summary>
        /// Gets or sets the message TCP port.
        /// See <see cref="GatewayBuilder.MessagePort"/> for more information.
        /// </summary>
        /// <value>
        /// The message TCP port.
        /// </value>
        public int MessagePort {
            get { return this.gatewayBuilder.MessagePort; }
            set { this.gatewayBuilder.MessagePort = value; }
        }

        /// <summary>
        /// Gets or sets the remote data UDP port.
        /// See <see cref="GatewayBuilder.RemoteDataPort"/> for more information.
        /// </summary>
        /// <value>
        /// The remote data UDP port.
        /// </value>
        public int RemoteDataPort {
            get { return this.gatewayBuilder.RemoteDataPort; }
            set { this.gatewayBuilder.RemoteDataPort = value; }
        }

        /// <summary>
        /// Gets or sets the local data UDP port.
        /// See <see cref="GatewayBuilder.LocalDataPort"/> for more information.
        /// </summary>
        /// <value>
        /// The local data UDP port.
        /// </value>
        public int LocalDataPort {
            get { return this.gatewayBuilder.LocalDataPort; }
            set { this.gatewayBuilder.LocalDataPort = value; }
        }

        /// <summary>
        /// Gets or sets the connection retry interval; the interval between connection
        /// attempts when a communication exception occurs.
        /// </summary>
        /// <value>
        /// The connection retry interval in milliseconds.
        /// </value>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The value is negative.
        /// </exception>
        public int ConnectionRetryInterval {
            get { return this.connectionRetryIntervalMS; }
            set {
                // Zero is allowed and means a failed connection is retried with no wait.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException("value", "The interval must be non-negative.");
                }

                this.connectionRetryIntervalMS = value;
            }
        }

        /// <summary>
        /// Gets or sets the heartbeat interval.
        /// See <see cref="GatewayBuilder.HeartbeatInterval"/> for more information.
        /// </summary>
        /// <value>
        /// The gateway heartbeat interval in milliseconds.
        /// </value>
        public int HeartbeatInterval {
            get { return this.gatewayBuilder.HeartbeatInterval; }
            set { this.gatewayBuilder.HeartbeatInterval = value; }
        }

        /// <summary>
        /// Gets or sets the gateway heartbeat timeout.
        /// See <see cref="GatewayBuilder.GatewayHeartbeatTimeout"/> for more information.
        /// </summary>
        /// <value>
        /// The gateway heartbeat timeout in milliseconds.
        /// </value>
        public int GatewayHeartbeatTimeout {
            get { return this.gatewayBuilder.GatewayHeartbeatTimeout; }
            set { this.gatewayBuilder.GatewayHeartbeatTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the data send interval.
        /// See <see cref="GatewayBuilder.DataSendInterval"/> for more information.
        /// </summary>
        /// <value>
        /// The data send interval in milliseconds.
        /// </value>
        public int DataSendInterval {
            get { return this.gatewayBuilder.DataSendInterval; }
            set { this.gatewayBuilder.DataSendInterval = value; }
        }

        /// <summary>
        /// Gets or sets the data receive interval.
        /// See <see cref="GatewayBuilder.DataReceiveInterval"/> for more information.
        /// </summary>
        /// <value>
        /// The data receive interval in milliseconds.
        /// </value>
        public byte DataReceiveInterval {
            // Being a byte, the value is limited to 0–255 ms.
            get { return this.gatewayBuilder.DataReceiveInterval; }
            set { this.gatewayBuilder.DataReceiveInterval = value; }
        }

        /// <summary>
        /// Gets or sets the message acknowledgment timeout.
        /// See <see cref="GatewayBuilder.MessageAcknowledgmentTimeout"/> for more information.
        /// </summary>
        /// <value>
        /// The message acknowledgment timeout in milliseconds.
        /// </value>
        public int MessageAcknowledgmentTimeout {
            get { return this.gatewayBuilder.MessageAcknowledgmentTimeout; }
            set { this.gatewayBuilder.MessageAcknowledgmentTimeout = value; }
        }

        /// <summary>
        /// Gets the gateway status. If no gateway has been created, `GatewayStatus.Disconnected`
        /// is retured.
        /// </summary>
        /// <value>
        /// The gateway status.
        /// </value>
        public GatewayStatus GatewayStatus {
            get;
            private set;
        }

        /// <summary>
        /// Occurs when the gateway status changes.
        /// </summary>
        public event EventHandler<GatewayStatusChangedEventArgs> GatewayStatusChanged;

        /// <summary>
        /// Raises the <see cref="GatewayStatusChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="GatewayStatusChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnGatewayStatusChanged(GatewayStatusChangedEventArgs e) {
            // The delegate is read once, so an unsubscribe between the null check and the call
            // cannot cause a NullReferenceException.
            EventHandler<GatewayStatusChangedEventArgs> handler = Volatile.Read(ref this.GatewayStatusChanged);
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when a communication exception occurs in the gateway.
        /// </summary>
        public event EventHandler<ExceptionEventArgs<Exception>> CommunicationException;

        /// <summary>
        /// Raises the <see cref="CommunicationException" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ExceptionEventArgs" /> instance containing the event data.</param>
        protected virtual void OnCommunicationException(ExceptionEventArgs<Exception> e) {
            // Same single read of the delegate as for GatewayStatusChanged.
            EventHandler<ExceptionEventArgs<Exception>> handler = Volatile.Read(ref this.CommunicationException);
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting
        /// unmanaged resources.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// `True` to release both managed and unmanaged resources; `False` to release only
        /// unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing) {
            // The finalizer path does nothing, since every resource held here is a managed object.
            if (disposing) {
                // Cancel the retry loop first, then wait for its task, so no attempt can create a
                // gateway after DestroyGateway runs.
                CancellationTokenSource cts = Volatile.Read(ref this.cancellationTokenSource);
                if (cts != null) {
                    cts.Cancel();
                    cts.Dispose();
                }

                // Errors from waiting on the task, including cancellation, are ignored so the
                // gateway is still destroyed.
                try {
                    Task task = Volatile.Read(ref this.gatewayStartTask);
                    if (task != null) {
                        task.Wait();
                    }
                } catch (Exception) {
                }

                this.DestroyGateway();
            }
        }

        /// <summary>
        /// Initiates communication with the gateway.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Communication has already started; cannot be started a second time before being
        /// stopped.
        /// </exception>
        /// <exception cref="GatewayCommunicationException">
        /// A communication error occurred while trying to connect to the host.
        /// </exception>
        public void StartCommunication() {
            lock (this.gatewayLock) {
                // While a background retry is pending, a second start returns silently instead of
                // throwing.
                if (this.gatewayStartTask != null) {
                    return;
                }

                // Set before the checks below, so the status handler knows to reconnect if the
                // connection drops later.
                this.gatewayShouldConnect = true;

                if (this.gateway != null) {
                    // This particular exception is a usage error; it should be thrown through
                    // the wrapper, not wrapped through the Gateway API.
                    throw new InvalidOperationException("Communication has already started; cannot be started a second time before being stopped.");
                }

                try {
                    // Starts the retry clock, so the first background retry waits a full interval
                    // after this attempt.
                    this.lastTryConnectionStart = DateTime.Now;
                    this.CreateGateway();
                    this.gateway.Start();
                } catch (GatewayCommunicationException) {
                    // The failed gateway goes first; the retry loop builds its own.
                    this.DestroyGateway();
                    this.CreateAndStartGatewayTask();
                    throw;
                }
            }
        }

        /// <summary>
        /// Stops the communication.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Cannot stop communication before it has started.
        /// </exception>
        /// <exception cref="GatewayCommunicationException">
        /// Failed to communicate with the gateway.
        /// </exception>
        public void StopCommunication() {
            lock (this.gatewayLock) {
                // Cleared first so a Disconnected status raised while stopping does not schedule a
                // new retry.
                this.gatewayShouldConnect = false;

                // With a retry pending there is no started gateway to stop. Cancelling ends the
                // loop, and DestroyGateway does nothing when the gateway is null.
                if (this.gatewayStartTask != null) {
                    var cancellationTokenSource = this.cancellationTokenSource;
                    if (cancellationTokenSource != null) {
                        cancellationTokenSource.Cancel();
                    }
                    // The retry is over, so a later StartCommunication connects again.
                    this.gatewayStartTask = null;

                    this.DestroyGateway();
                } else {
                    if (this.gateway == null) {
                        // This particular exception is a usage error; it should be thrown through
                        // the wrapper, not wrapped through the Gateway API.
                        throw new InvalidOperationException("Cannot stop communication before it has started.");
                    }

                    this.gateway.Stop();

                    this.DestroyGateway();
                }
            }
        }

        /// <summary>
        /// Resets the configuration of the gateway.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Cannot reset the gateway before it has started.
        /// </exception>
        /// <exception cref="GatewayCommunicationException">
        /// Failed to communicate with the gateway.
        /// </exception>
        public void ResetGateway() {
            lock (this.gatewayLock) {
                if (this.gateway == null) {
                    // This particular exception is a usage error; it should be thrown through
                    // the wrapper, not wrapped through the Gateway API.
                    throw new InvalidOperationException("Cannot reset the gateway before it has started.");
                }

                this.gateway.Reset();

                this.DestroyGateway();
            }
        }

        private void gateway_GatewayStatusChanged(object sender, GatewayStatusChangedEventArgs e) {
            // The status is stored before handlers run, so a handler reading GatewayStatus sees
            // the new value.
            this.GatewayStatus = e.NewStatus;
            this.OnGatewayStatusChanged(e);

            // Losing the connection always discards the gateway. A new retry task starts only
            // while communication is still wanted, so after StopCommunication nothing reconnects.
            if (e.NewStatus == GatewayStatus.Disconnected) {
                lock (this.gatewayLock) {
                    this.DestroyGateway();
                    if (this.gatewayShouldConnect) {
                        this.CreateAndStartGatewayTask();
                    }
                }
            }
        }

        private void gateway_CommunicationException(object sender, ExceptionEventArgs<Exception> e) {
            this.OnCommunicationException(e);
        }

        private void CreateGateway() {
            lock (this.gatewayLock) {
                this.gateway = this.gatewayBuilder.ToGateway();

                // The constructor registers exactly one message channel, so it is always at index
                // 0.
                this.MessageChannel.MessageChannel = this.gateway.Channels[0];

                // The status is copied before handlers are attached; changes after this point
                // arrive through the event.
                this.GatewayStatus = this.gateway.GatewayStatus;

                this.gateway.GatewayStatusChanged += this.gateway_GatewayStatusChanged;
                this.gateway.CommunicationException += this.gateway_CommunicationException;
            }
        }

        private void DestroyGateway() {
            lock (this.gatewayLock) {
                if (this.gateway != null) {
                    // Handlers are detached before Dispose, so events from a gateway being torn
                    // down do not re-enter the wrapper and rebuild it.
                    this.gateway.CommunicationException -= this.gateway_CommunicationException;
                    this.gateway.GatewayStatusChanged -= this.gateway_GatewayStatusChanged;

                    this.GatewayStatus = GatewayStatus.Disconnected;

                    // The message channel is detached so it no longer refers to a channel of a
                    // disposed gateway.
                    this.MessageChannel.MessageChannel = null;

                    this.gateway.Dispose();
                    this.gateway = null;
                }
            }
        }

        private void CreateAndStartGatewayTask() {
            // A new source is made for every retry run, because the previous one is disposed after
            // a successful retry or cancelled by Stop or Dispose.
            this.cancellationTokenSource = new CancellationTokenSource();
            // The token is passed both as the task state and as its cancellation token, so a
            // source cancelled before the task is scheduled keeps it from running at all. The
            // unwrapped task ends when the loop does, so Dispose can wait for it.
            this.gatewayStartTask = Task.Factory.StartNew(this.StartGatewayAction, this.cancellationTokenSource.Token, this.cancellationTokenSource.Token).Unwrap();
        }

        /// <summary>
        /// Background reconnect loop, run on a retry task. It keeps making fresh gateways until one
        /// starts or the token is cancelled. Each failure is dropped without raising
        /// CommunicationException.
        /// </summary>
        private async Task StartGatewayAction(object cancellationTokenAsObject) {
            var cancellationToken = (CancellationToken)cancellationTokenAsObject;

            while (!cancellationToken.IsCancellationRequested) {
                var now = DateTime.Now;

                TimeSpan waitTimeElapsed = now - this.lastTryConnectionStart;
                // The wait is what remains of the retry interval since the last attempt began.
                // With 10000 ms and an attempt 3 s ago it waits 7000 ms; after 12 s it is clamped
                // to zero and retries at once.
                TimeSpan waitTime = TimeSpan.FromMilliseconds(this.connectionRetryIntervalMS) - waitTimeElapsed;
                if (waitTime < TimeSpan.Zero) {
                    waitTime = TimeSpan.Zero;
                }

                try {
                    // A cancelled delay is swallowed so the loop leaves through the check below
                    // instead of faulting.
                    await Task.Delay(waitTime, cancellationToken);
                } catch (TaskCanceledException) {
                }

                // This run's own token: a later run has a source of its own.
                if (cancellationToken.IsCancellationRequested) {
                    break;
                }

                // The attempt runs under the lock so Start, Stop, Reset and the status handler
                // cannot interleave with building and starting the gateway.
                lock (this.gatewayLock) {
                    // A Stop or Dispose that came while this run waited for the lock ends it.
                    if (cancellationToken.IsCancellationRequested) {
                        break;
                    }
                    try {
                        // The clock is stamped before the attempt, so the interval counts from
                        // when an attempt began, not when it failed.
                        this.lastTryConnectionStart = DateTime.Now;
                        this.CreateGateway();
                        this.gateway.Start();

                        // Clearing the task marks the retry as done. StartCommunication and
                        // StopCommunication test this field to choose their path.
                        this.gatewayStartTask = null;

                        this.cancellationTokenSource.Dispose();
                        this.cancellationTokenSource = null;

                        break;
                    } catch (Exception) {
                        // Any failure tears down the half-built gateway so the next pass builds a
                        // new one from the builder.
                        this.DestroyGateway();
                    }
                }
            }
        }

        private readonly GatewayBuilder gatewayBuilder;
        private IGateway gateway;
        private bool gatewayShouldConnect;
        private Task gatewayStartTask;
        private DateTime lastTryConnectionStart;

        private readonly object gatewayLock = new object();
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private int connectionRetryIntervalMS = DefaultConnectionRetryInterval;

        /// <summary>
        /// Gets the connection TCP port for a gateway. This port is fixed and should be used as the
        /// connection port for gateways of this configuration.
        /// </summary>
        public static readonly int DefaultConnectionTcpPort = 2000;

        private static readonly int DefaultMessageTcpPort = 2001;
        private static readonly int DefaultDataUdpRemotePort = 2002;
        /// <summary>
        /// Gets the data UDP port for a gateway. This port is fixed and should be used as the
        /// data UDP port for gateways of this configuration.
        /// </summary>
        public static readonly int DefaultDataUdpLocalPort = DefaultDataUdpRemotePort;
        /// <summary>
        /// Gets the default heartbeat interval, in milliseconds.
        /// </summary>
        public static readonly int DefaultHeartbeatInterval = 5000;
        /// <summary>
        /// Gets the default gateway heartbeat timeout, in milliseconds.
        /// </summary>
        public static readonly int DefaultGatewayHeartbeatTimeout = 10000;
        /// <summary>
        /// Gets the default data send interval, in milliseconds.
        /// </summary>
        public static readonly int DefaultDataSendIntervalMS = 1000;
        /// <summary>
        /// Gets the default connection retry interval, in milliseconds.
        /// </summary>
        public static readonly int DefaultConnectionRetryInterval = 10000;
    }
}
