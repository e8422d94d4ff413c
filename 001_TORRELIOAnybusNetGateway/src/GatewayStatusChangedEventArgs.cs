using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides information about a change in the status of the gateway.
    /// </summary>
    public class GatewayStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the new gateway status.
        /// </summary>
        public GatewayStatus NewStatus { get; private set; }

        /// <summary>
        /// Gets the old gateway status.
        /// </summary>
        public GatewayStatus OldStatus { get; private set; }

        /// <summary>
        /// Internal so that only this library raises status changes. The new status comes first,
        /// which is the opposite of the property order.
        /// </summary>
        internal GatewayStatusChangedEventArgs(GatewayStatus newStatus, GatewayStatus oldStatus)
        {
            NewStatus = newStatus;
            OldStatus = oldStatus;
        }
    }
}
