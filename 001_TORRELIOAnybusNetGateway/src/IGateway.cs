/*
 * Contract for a disposable gateway connection that exposes its message channels, four port
 * numbers, a settable message acknowledgment timeout, and a current status with a change event. It
 * also provides heartbeat acknowledgment and communication exception events, and Start, Stop and
 * Reset controls.
 */
using System;
using System.Collections.Generic;

namespace TORRELIO.AnybusNetGateway
{
    public interface IGateway : IDisposable
    {
        IReadOnlyList<IMessageChannel> Channels { get; }

        int ConnectionPort { get; }
        int MessagePort { get; }
        int RemoteDataPort { get; }
        int LocalDataPort { get; }

        int MessageAcknowledgmentTimeout { get; set; }

        GatewayStatus GatewayStatus { get; }

        event EventHandler<GatewayStatusChangedEventArgs> GatewayStatusChanged;
        event EventHandler<HeartbeatAcknowledgedEventArgs> HeartbeatAcknowledged;
        event EventHandler<ExceptionEventArgs<Exception>> CommunicationException;

        void Start();
        void Stop();
        void Reset();
    }
}
