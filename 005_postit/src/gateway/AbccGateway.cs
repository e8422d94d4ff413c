using System.Diagnostics.Contracts;
using System.Threading.Tasks;
using System.Threading;
using System;

using TORRELIO.Common;
using TORRELIO.AnybusNetGateway.Foundation;
using postit.applicationdata;
using postit.abcc;
using postit.enums;

namespace postit.gateway
{
    /// <summary>
    /// Wrapper around an Anybus CompactCom Gateway. 
    /// <para>Provides functionality for connecting to the module and create a local representation of the module.</para>
    /// <para>Available public remote objects are: CommandChannel, BridgeObject, AbccMessageInstance, AbccIODataInstance, StatisticsInstance</para>
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class AbccGateway : IDisposable
    {
        private readonly CancellationTokenSource gatewayDisposingTaskCanceller;
        private readonly Task abccMessageReceiverTask;
        private readonly Task abccSendProcessDataTask;
        private readonly Task abccReceiveProcessDataTask;
        private readonly int abccUpdateIntervalMS;
        private readonly Task heartbeatTask;
        private readonly int heartbeatIntervalMS;

        //Gateway
        public CommandChannel CommandChannel { get; private set; }
        public RemoteBridge BridgeObject { get; private set; }
        public RemoteAbccMessageInstance AbccMessageInstance { get; private set; }
        public RemoteAbccIODataInstance AbccIODataInstance { get; private set; }
        public RemoteStatisticsInstance StatisticsInstance { get; private set; }
        public Abcc Abcc { get; private set; }
        public bool SendAndReceiveProcessData { get; set; }

        //Event
        /// <summary>
        /// Occurs when a heartbeat has been acknowledged
        /// </summary>
        public event EventHandler<HeartbeatAcknowledgedEventArgs> HeartbeatAcknowledged;
        /// <summary>
        /// Raises the <see cref="HeartbeatAcknowledged"/> event.
        /// </summary>
        protected virtual void OnHeartbeatAcknowledged(HeartbeatAcknowledgedEventArgs e)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            EventHandler<HeartbeatAcknowledgedEventArgs> temp = HeartbeatAcknowledged;
            if (temp != null)
            {
                temp(this, e);
            }
        }
        /// <summary>
        /// Occurs when an error in the communication to the module has occurred.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> CommunicationError;
        /// <summary>
        /// Raises the <see cref="CommunicationError"/> event.
        /// </summary>
        protected virtual void OnCommunicationError(ExceptionEventArgs e)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            EventHandler<ExceptionEventArgs> temp = CommunicationError;
            if (temp != null)
            {
                raisingCommunicationError = true;
                try { temp(this, e); }
                finally { raisingCommunicationError = false; }
            }
        }

        /// <summary>
        /// Set while CommunicationError handlers run on one of the loops of this thread.
        /// </summary>
        [ThreadStatic]
        private static bool raisingCommunicationError;

        /// <summary>
        /// Enables setting of all configurable parameters. 
        /// </summary>
        /// <param name="abccGatewayBuilder">Builder used to set parameters</param>
        internal AbccGateway(AbccGatewayBuilder abccGatewayBuilder)
        {
            Contract.Requires<ArgumentNullException>(abccGatewayBuilder != null, "abccGatewayBuilder");

            // On any failure, what was already created is torn down before rethrowing.
            // DisposeManaged null-checks each member because some may still be unassigned.
            try
            {
                gatewayDisposingTaskCanceller = new CancellationTokenSource();

                CommandChannel = new CommandChannel(abccGatewayBuilder.RemoteAddress, abccGatewayBuilder.GatewayCommandChannelRemotePort, abccGatewayBuilder.MessageResponseTimeout);
                CommandChannel.CommunicationError += (object sender, ExceptionEventArgs eventArgs) => OnCommunicationError(eventArgs);

                BridgeObject = new RemoteBridge(CommandChannel);
                // Convert.ToUInt32 throws OverflowException for a negative timeout, which ends
                // construction through the catch below.
                BridgeObject.SetHeartbeatTimeout(Convert.ToUInt32(abccGatewayBuilder.GatewayHeartbeatTimeout));

                AbccMessageInstance = new RemoteAbccMessageInstance(new RemoteAbccMessage(CommandChannel));
                // In the default unchecked context, a port above 65535 wraps silently, so 65536
                // becomes 0.
                AbccMessageInstance.SetReceivePortNumber((ushort)abccGatewayBuilder.AbccMessageChannelRemotePort);

                AbccIODataInstance = new RemoteAbccIODataInstance(new RemoteAbccIOData(CommandChannel));
                AbccIODataInstance.SetReceivePortNumber((ushort)abccGatewayBuilder.AbccProcessDataChannelRemotePort);
                AbccIODataInstance.SetTransmitPortNumber((ushort)abccGatewayBuilder.AbccProcessDataChannelLocalPort);

                StatisticsInstance = new RemoteStatisticsInstance(new RemoteStatistics(CommandChannel));

                heartbeatIntervalMS = abccGatewayBuilder.HeartbeatInterval;
                // The token is passed both as the state argument, which Heartbeat casts back, and
                // as the start token. Heartbeats begin only after the timeout is set on the
                // bridge.
                heartbeatTask = Task.Factory.StartNew(Heartbeat, gatewayDisposingTaskCanceller.Token, gatewayDisposingTaskCanceller.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);

                BridgeObject.ResetMountedModule();
                BridgeObject.Start();

                Abcc = new Abcc.Builder()
                    .SetLocalAddress(abccGatewayBuilder.LocalAddress)
                    .SetRemoteAddress(abccGatewayBuilder.RemoteAddress)
                    .SetMessageChannelRemotePort(abccGatewayBuilder.AbccMessageChannelRemotePort)
                    .SetMessageResponseTimeout(abccGatewayBuilder.MessageResponseTimeout)
                    .SetDataChannelLocalPort(abccGatewayBuilder.AbccProcessDataChannelLocalPort)
                    .SetDataChannelRemotePort(abccGatewayBuilder.AbccProcessDataChannelRemotePort)
                    .Build();
                // Seeds the state from the bridge before the local instance is registered, so
                // Abcc.State has a value before any change callback.
                Abcc.State = State.GetById(BridgeObject.GetMountedModuleState());

                LocalAbcc localAbccObject = new LocalAbcc();
                LocalAbccInstance localAbccInstance = new LocalAbccInstance();
                // State updates pushed to the registered local instance are mirrored into
                // Abcc.State.
                localAbccInstance.AbccStateChanged += (object sender, EventArgs e) => Abcc.State = State.GetById(localAbccInstance.AbccState);
                localAbccObject.RegisterInstance(localAbccInstance);
                CommandChannel.RegisterLocalObject(localAbccObject);
                localAbccInstance.UpdateState(BridgeObject);

                // Leaving SETUP turns process data exchange on. This handler only sets the flag
                // and never clears it.
                Abcc.StateChanged += (object sender, AbccStateChangedEventArgs e) => { if (ReferenceEquals(e.PreviousState, State.SETUP)) SendAndReceiveProcessData = true; };

                abccUpdateIntervalMS = abccGatewayBuilder.AbccSendProcessDataInterval;
                // The loops start last because they use Abcc, which must already be built.
                abccMessageReceiverTask = Task.Run(async () => await this.ReceiveAbccMessagesAsync(gatewayDisposingTaskCanceller.Token), gatewayDisposingTaskCanceller.Token);
                abccSendProcessDataTask = Task.Run(async () => await this.SendAbccProcessDataAsync(gatewayDisposingTaskCanceller.Token), gatewayDisposingTaskCanceller.Token);
                abccReceiveProcessDataTask = Task.Run(async () => await this.ReceiveAbccProcessData(gatewayDisposingTaskCanceller.Token), gatewayDisposingTaskCanceller.Token);
            }
            catch (Exception)
            {
                DisposeManaged();
                throw;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AbccGateway"/> class.
        /// </summary>
        ~AbccGateway()
        {
            // Dispose(false) releases nothing, so finalization has no effect beyond running.
            Dispose(false);
        }
        /// <summary>
        /// Releases unmanaged and managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
        }
        private void DisposeManaged()
        {
            // Cancelling before the module is stopped and Abcc and CommandChannel are disposed
            // lets the loops treat the resulting failures as shutdown and not raise
            // CommunicationError.
            if (gatewayDisposingTaskCanceller != null) gatewayDisposingTaskCanceller.Cancel();

            // Errors are swallowed so an unreachable module does not stop the rest of the cleanup.
            if (BridgeObject != null) { try { BridgeObject.Stop(); } catch (Exception) { } }

            if (Abcc != null) Abcc.Dispose();
            if (CommandChannel != null) CommandChannel.Dispose();

            // A CommunicationError handler that disposes the gateway runs on one of the loops, so
            // it must not wait for them; cancelled, they end by themselves.
            if (!raisingCommunicationError) try
            {
                // Skipping the wait when running inside this same task avoids a task waiting on
                // itself.
                if (abccMessageReceiverTask != null) if (!Task.CurrentId.HasValue || abccMessageReceiverTask.Id != Task.CurrentId.Value) abccMessageReceiverTask.Wait();
                if (abccSendProcessDataTask != null) if (!Task.CurrentId.HasValue || abccSendProcessDataTask.Id != Task.CurrentId.Value) abccSendProcessDataTask.Wait();
                if (abccReceiveProcessDataTask != null) if (!Task.CurrentId.HasValue || abccReceiveProcessDataTask.Id != Task.CurrentId.Value) abccReceiveProcessDataTask.Wait();
            }
            catch (Exception) { }

            // Disposed last, after the waits, because the loops still read its token.
            if (gatewayDisposingTaskCanceller != null) gatewayDisposingTaskCanceller.Dispose();
        }

        //Methods
        private void Heartbeat(object cancellationToken)
        {
            CancellationToken cancel = (CancellationToken)cancellationToken;
            TimedOperation heartbeatAcknowledgeTimer = new TimedOperation(0);

            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    DateTime sendTime = DateTime.Now;
                    heartbeatAcknowledgeTimer.Restart();
                    // The time measured around this call is reported as the acknowledge time.
                    BridgeObject.HeartBeat();
                    heartbeatAcknowledgeTimer.Stop();
                    OnHeartbeatAcknowledged(new HeartbeatAcknowledgedEventArgs(sendTime, TimeSpan.FromMilliseconds(heartbeatAcknowledgeTimer.ElapsedMilliseconds)));
                }
                catch (Exception exception)
                {
                    // Errors after cancellation come from shutdown and are not reported. Any error
                    // ends the heartbeat loop with no retry.
                    if (!cancel.IsCancellationRequested) OnCommunicationError(new ExceptionEventArgs(exception));
                    break;
                }
                // The wait stays on this long-running thread, so heartbeats never wait for a pool
                // thread. Cancellation ends the wait and the loop exits at its condition check.
                try { cancel.WaitHandle.WaitOne(heartbeatIntervalMS); }
                catch (Exception) { }
            }
        }
        private async Task ReceiveAbccMessagesAsync(object cancellationToken)
        {
            CancellationToken cancel = (CancellationToken)cancellationToken;

            while (!cancel.IsCancellationRequested)
            {
                try { await this.Abcc.ReceiveMessagesAsync(); }
                catch (Exception exception)
                {
                    // Errors after cancellation come from shutdown and are not reported. Any error
                    // ends the loop.
                    if (!cancel.IsCancellationRequested) OnCommunicationError(new ExceptionEventArgs(exception));
                    break;
                }
            }
        }
        private async Task SendAbccProcessDataAsync(object cancellationToken)
        {
            CancellationToken cancel = (CancellationToken)cancellationToken;
            TimeSpan intervalTime = new TimeSpan(0, 0, 0, 0, abccUpdateIntervalMS);

            while (!cancel.IsCancellationRequested)
            {
                DateTime startTime = DateTime.Now;
                try { await Abcc.SendProcessDataAsync(); }
                catch (Exception exception)
                {
                    // Errors after cancellation come from shutdown and are not reported. Any error
                    // stops sending.
                    if (!cancel.IsCancellationRequested) OnCommunicationError(new ExceptionEventArgs(exception));
                    break;
                }

                // Sends run at a fixed rate, not with a fixed gap. With a 100 ms interval, a 30 ms
                // send waits 70 ms. A 120 ms send waits 0 ms, so the next send starts at once.
                TimeSpan remainingTime = intervalTime.Subtract(DateTime.Now - startTime);
                await Task.Delay(remainingTime > TimeSpan.Zero ? remainingTime : TimeSpan.Zero);
            }
        }
        private async Task ReceiveAbccProcessData(object cancellationToken)
        {
            CancellationToken cancel = (CancellationToken)cancellationToken;

            while (!cancel.IsCancellationRequested)
            {
                // Process data is received only once the module has left SETUP; until then the
                // loop waits instead of spinning.
                if (!SendAndReceiveProcessData)
                {
                    try { await Task.Delay(abccUpdateIntervalMS, cancel); }
                    catch (Exception) { }
                    continue;
                }
                try { await Abcc.ReceiveProcessDataAsync(); }
                catch (Exception exception)
                {
                    // Errors after cancellation come from shutdown and are not reported. Any error
                    // stops receiving.
                    if (!cancel.IsCancellationRequested) OnCommunicationError(new ExceptionEventArgs(exception));
                    break;
                }
            }
        }
    }
}
