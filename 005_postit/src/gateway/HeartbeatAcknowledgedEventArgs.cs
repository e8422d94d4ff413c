using System;

namespace postit.gateway
{
  /// <summary>
  /// Contains event data used in the <see cref="postit.gateway.AbccGateway.HeartbeatAcknowledged"/> event.
  /// </summary>
  public class HeartbeatAcknowledgedEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the send time of the heartbeat message.
    /// </summary>
    public DateTime SendTime { get; private set; }

    /// <summary>
    /// Gets the interval between the send time of the heartbeat message and the time the acknowledgment was received.
    /// </summary>
    public TimeSpan ElapsedTime { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HeartbeatAcknowledgedEventArgs"/> class.
    /// </summary>
    /// <param name="sendTime">The send time of the heartbeat message.</param>
    /// <param name="elapsedTime">The interval between the send time of the heartbeat message and the time the acknowledgment was received.</param>
    internal HeartbeatAcknowledgedEventArgs(DateTime sendTime, TimeSpan elapsedTime)
    {
      // Both values are set only here. The private setters keep the event data fixed for every
      // handler that receives it.
      SendTime = sendTime;
      // ElapsedTime is the time from SendTime until the acknowledgment arrived, so SendTime plus
      // ElapsedTime gives the receive time.
      ElapsedTime = elapsedTime;
    }
  }
}
