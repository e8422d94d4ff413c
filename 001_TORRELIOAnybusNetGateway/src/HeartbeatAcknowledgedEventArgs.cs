using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Provides information about an acknowledged heartbeat.
    /// </summary>
    public class HeartbeatAcknowledgedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the time when the heartbeat was sent from the gateway.
        /// </summary>
        /// <value>
        /// The time.
        /// </value>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// Gets or sets the time when the heartbeat was acknowledged.
        /// </summary>
        /// <value>
        /// The time.
        /// </value>
        public DateTime AcknowledgeTime { get; set; }

        /// <summary>
        /// Internal so only the gateway creates these. The round trip is AcknowledgeTime minus
        /// SendTime.
        /// </summary>
        internal HeartbeatAcknowledgedEventArgs(DateTime sendTime, DateTime acknowledgeTime)
        {
            SendTime = sendTime;
            AcknowledgeTime = acknowledgeTime;
        }
    }
}
