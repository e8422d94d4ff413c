using postit.remote;

namespace TORRELIO.AnybusNetGateway.Foundation
{
    /// <summary>
    /// The gateway's ABCC message object.
    /// </summary>
    public class RemoteAbccMessage : Remote
    {
        public RemoteAbccMessage(CommandChannel commandChannel)
            : base(GatewayProtocol.AbccMessageObjectId, commandChannel)
        {
        }
    }

    /// <summary>
    /// The instance of the ABCC message object: the TCP port the gateway listens on for the ABCC
    /// message link.
    /// </summary>
    public class RemoteAbccMessageInstance : RemoteInstance<RemoteAbccMessage>
    {
        public RemoteAbccMessageInstance(RemoteAbccMessage abccMessage)
            : base(GatewayProtocol.InstanceId, abccMessage)
        {
        }

        public void SetReceivePortNumber(ushort port)
        {
            SetAttribute(GatewayProtocol.AbccMessageReceivePortAttribute, port);
        }
    }
}
